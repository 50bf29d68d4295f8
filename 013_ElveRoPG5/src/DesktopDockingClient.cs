/*
 * Keeps a WinForms window docked beside a separate manager window, which it finds by window class.
 * Subscribe registers a shared window message, finds the manager and asks it for the dock
 * position. It then either sizes the client next to the manager or restores the saved placement;
 * Unsubscribe saves the placement and notifies the manager. The On handlers take the WPARAM and
 * LPARAM of the window messages listed in the public WM_ constants, plus the registered message,
 * and several rewrite the native structures in place. The handles and m_dockPos set by Subscribe
 * are shared by every handler, so Subscribe has to run before them.
 */
using System;
using System.Text;
using System.Windows.Forms ;
using System.Runtime.InteropServices ;
using System.Drawing ;

namespace ElveRo.PG5
{
	public class DesktopDockingClient
	{
		public DesktopDockingClient() 
		{
			m_hWndClient = IntPtr.Zero;
			m_hWndManager = IntPtr.Zero;
			m_desktopDockingMsg = 0;
			m_dockPos = DESKTOPDOCKPOS.LEFT;
			m_bWasZoomedOrIconic = false;
			m_appName = null ;
			m_bWmMoving = false;
		}
		~DesktopDockingClient() 
		{
		}
		#region WIN32
		[DllImport("user32.dll")]
		private static extern int GetClassName(IntPtr hWnd, [Out] System.Text.StringBuilder lpClassName, int nMaxCount);
		[DllImport("user32.dll")]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
		[DllImport("user32.dll")]
		private static extern bool MoveWindow(IntPtr hWnd,int x, int y, int cx, int cy, bool bRepaint);
		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWnInsertAfter, int x, int y, int cx, int cy, uint uFlags);
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd,uint msg ,IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		private static extern uint RegisterWindowMessage(string lpString);
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool IsZoomed(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();
		#endregion

		#region Struct
		[StructLayout(LayoutKind.Sequential, Pack=4)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, Pack=4)]
		public struct WINDOWPOS
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int  x;
			public int  y;
			public int  cx;
			public int  cy;
			public uint  flags;
		}
		#endregion
		public uint DesktopDockingMsg
		{
			get 
			{
				return m_desktopDockingMsg ;
			}
		}

		#region Control
		public bool Subscribe(Form ClientForm, string AppName)
		{
			// Reading Form.Handle creates the native window if it does not exist yet, so the
			// handle passed to the manager is valid.
			m_hWndClient = ClientForm.Handle ;
			m_clientForm = ClientForm;
			m_appName = AppName ;

			// Both sides register the same name and so get the same message id, which carries
			// every SUBSCRIBE, UNSUBSCRIBE and WINDOWPOSCHANGED request and the manager's notices.
			m_desktopDockingMsg = RegisterWindowMessage(m_desktopDockingMessageName);  
			m_hWndManager = FindWindow(m_desktopDockingManagerWndClassName,null);

			// With no manager running, the client stays undocked and gets its saved placement;
			// Subscribe still returns true, as it does on every path.
			if (m_hWndManager == IntPtr.Zero) 
			{
				m_dockPos = DESKTOPDOCKPOS.NONE;
				LanverexLib.RestoreWindowPlacement(m_clientForm, m_appName, m_mainWindowKey, true) ;
				return true;
			}

			// The manager's reply to SUBSCRIBE is taken as the dock position, and a zero reply is
			// mapped to NONE.
			m_dockPos = (DESKTOPDOCKPOS)(int)SendMessage(m_hWndManager,m_desktopDockingMsg,(IntPtr)(int)DESKTOPDOCKMSG.SUBSCRIBE,m_hWndClient);	
			if ((int)m_dockPos == 0) 
			{
				m_dockPos = DESKTOPDOCKPOS.NONE;
			}
			// Docking is applied only when the manager is neither maximized nor minimized;
			// otherwise the saved placement is used.
			if (m_dockPos == DESKTOPDOCKPOS.NONE || IsZoomed(m_hWndManager) || IsIconic(m_hWndManager)) 
			{
				LanverexLib.RestoreWindowPlacement(m_clientForm, m_appName, m_mainWindowKey, true) ;
			} else {
				resizeClientToManager();
			}
			return true;
		}

		public void Unsubscribe()
		{
			// A repeated call, or a call before Subscribe, does nothing.
			if (m_hWndClient == IntPtr.Zero) return;

			// The placement is saved before the handles are cleared.
			LanverexLib.SaveWindowPlacement(m_clientForm, m_appName, m_mainWindowKey) ;

			// UNSUBSCRIBE is sent only if the manager window still exists and the message id was
			// registered.
			if (IsWindow(m_hWndManager) && m_desktopDockingMsg != 0)  
			{
				SendMessage(m_hWndManager,m_desktopDockingMsg,(IntPtr)(int)DESKTOPDOCKMSG.UNSUBSCRIBE,m_hWndClient);	
			}
			m_dockPos = DESKTOPDOCKPOS.NONE;
			m_hWndClient = IntPtr.Zero;
			m_hWndManager = IntPtr.Zero;
			
		}


		public void OnWindowPosChanging(IntPtr  WParam, IntPtr LParam)
		{
			if (!IsWindow(m_hWndClient) || !IsWindow(m_hWndManager)) return;

			// LParam points to the WINDOWPOS the system is about to apply; the edited copy is
			// written back at the end, so the system uses the corrected rectangle.
			WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(LParam, typeof(WINDOWPOS));

			// Check for size or move. If zero then don't do this.
			if ((wp.flags & SWP_NOSIZE) != 0 && (wp.flags & SWP_NOMOVE) != 0) 
			{
				return;
			}

			Rectangle rDesktop = SystemInformation.WorkingArea;

			// Maximized or minimized clients are not constrained; the flag makes
			// OnWindowPosChanged re-dock once the window is restored.
			if (IsZoomed(m_hWndClient) || IsIconic(m_hWndClient))
			{
				m_bWasZoomedOrIconic = true;
				return;
			}
			Rectangle rWnd = new Rectangle(wp.x,wp.y,wp.cx,wp.cy);
			// Also catches a maximize or minimize that is about to happen, judged from the
			// requested rectangle rather than the current state.
			if (IsMaximize(ref rWnd,ref rDesktop) || IsMinimize(ref rWnd,ref rDesktop)) 
			{
				m_bWasZoomedOrIconic = true;
				return;
			}

			if (IsZoomed(m_hWndManager) || IsIconic(m_hWndManager)) return;
			if (m_dockPos == DESKTOPDOCKPOS.NONE) return ;

			// This is the smallest client height that keeps the caption and borders visible.
			int nMinClientHeight = SystemInformation.CaptionHeight + 
				2 * SystemInformation.Border3DSize.Height + 
				SystemInformation.SizingBorderWidth + 
				1;

			// The client may not grow past the working area minus the minimum, so at least that
			// much space stays for the manager.
			int nMaxHeight = rDesktop.Bottom - rDesktop.Top - nMinClientHeight;
			int nMinClientWidth  = 150;
			int nMaxWidth = rDesktop.Right - rDesktop.Left - nMinClientWidth;

			switch (m_dockPos) 
			{
				// Manager on the left: the client keeps its left edge and stretches to the desktop
				// right at full height. For a working area 0..1920 wide, x=1850 gives cx=70, which
				// is raised to 150 with x moved to 1770; x=100 gives cx=1820, which is cut to 1770
				// with x moved to 150.
				case DESKTOPDOCKPOS.LEFT:
					wp.y = rDesktop.Top;
					wp.cy = rDesktop.Bottom - rDesktop.Top - 1;
					wp.cx = rDesktop.Right-wp.x;
					if (wp.cx < nMinClientWidth) 
					{
						wp.cx = nMinClientWidth;
						wp.x = nMaxWidth + rDesktop.Left;
					} 
					if (wp.cx > nMaxWidth) 
					{
						wp.cx = nMaxWidth;
						wp.x = nMinClientWidth + rDesktop.Left;
					}
					break;

				// Manager on the right: the left edge is pinned to the desktop left and the right
				// edge is kept, so cx becomes the old right edge minus the desktop left, then
				// clamped.
				case DESKTOPDOCKPOS.RIGHT:
					wp.y = rDesktop.Top;
					wp.cy = rDesktop.Bottom - rDesktop.Top - 1;
					wp.cx += wp.x;
					wp.cx -= rDesktop.Left;
					wp.x = rDesktop.Left;
					if (wp.cx < nMinClientWidth) wp.cx = nMinClientWidth;
					if (wp.cx > nMaxWidth) wp.cx = nMaxWidth;
					break;

				// Manager at the top: the window takes full width, its bottom is pinned to the
				// desktop bottom, and its top follows wp.y within the height limits.
				case DESKTOPDOCKPOS.TOP:
					wp.x = rDesktop.Left;
					wp.cx = rDesktop.Right - rDesktop.Left ;
					wp.cy = rDesktop.Bottom - wp.y - 1;
					if (wp.cy < nMinClientHeight) 
					{
						wp.cy = nMinClientHeight;
						wp.y = rDesktop.Bottom - nMinClientHeight;
					} 
					if (wp.cy > nMaxHeight) 
					{
						wp.cy = nMaxHeight;
						wp.y = nMinClientHeight + rDesktop.Top - 1;
					}
					break;

				// Manager at the bottom: the window takes full width, its top is pinned to the
				// desktop top, and its height is kept within the limits.
				case  DESKTOPDOCKPOS.BOTTOM:
					wp.x = rDesktop.Left;
					wp.cx = rDesktop.Right - rDesktop.Left ;
					wp.y = rDesktop.Top;
					if (wp.cy < nMinClientHeight) wp.cy = nMinClientHeight;
					if (wp.cy > nMaxHeight) wp.cy = nMaxHeight;
					break;

				default:
					return;
			}
			// After OnMoving has run, the window is moved straight to the corrected rectangle and
			// the flag is cleared, so only the first position change after a WM_MOVING does this.
			if (m_bWmMoving) 
			{
				m_bWmMoving = false;
				MoveWindow(m_hWndClient, wp.x, wp.y, wp.cx, wp.cy,true) ;
			}
			Marshal.StructureToPtr(wp,LParam,false);
		}

		public void OnWindowPosChanged(IntPtr  WParam, IntPtr LParam)
		{
			// Acts only while docked, and only when the client is the foreground window.
			if (!IsWindow(m_hWndClient)) return;
			if (m_dockPos == DESKTOPDOCKPOS.NONE) return;

			if (IsWindow(m_hWndManager) && GetForegroundWindow() == m_hWndClient) 
			{
				if (IsZoomed(m_hWndClient) || IsIconic(m_hWndClient)) 
				{
					m_bWasZoomedOrIconic = true;
					return;
				}
			
				// The first change after leaving the maximized or minimized state re-docks without
				// notifying the manager.
				if (m_bWasZoomedOrIconic) 
				{
					m_bWasZoomedOrIconic = false;
					resizeClientToManager();
					return;
				}

				// Otherwise the manager is told that the client moved or resized, and the client
				// is then snapped back beside the manager's current rectangle.
				SendMessage(m_hWndManager,m_desktopDockingMsg,(IntPtr)(int)DESKTOPDOCKMSG.WINDOWPOSCHANGED,m_hWndClient);	

				resizeClientToManager();
			}
		}

		/// <summary>
		/// Returns true when a size or move system command starts outside the part of the window
		/// allowed for it. Returns false in every other case, and also when the client is undocked,
		/// no manager window exists or the client is not in the foreground.
		/// </summary>
		public bool OnSysCommand(IntPtr  WParam, IntPtr LParam)
		{
			if (m_dockPos == DESKTOPDOCKPOS.NONE || 
				!IsWindow(m_hWndClient) || 
				(FindWindow(m_desktopDockingManagerWndClassName,null))== IntPtr.Zero) 
			{
				return false;
			}

			if (GetForegroundWindow() != m_hWndClient) return false;


			// LParam carries the screen point, and this Point constructor splits it into a
			// low-word x and a high-word y.
			Point pMenu = new Point((int)LParam);
			RECT rWindow;
			GetWindowRect(m_hWndClient, out rWindow);

			Rectangle rWnd   = new Rectangle (rWindow.left , rWindow.top, rWindow.right-rWindow.left,rWindow.bottom-rWindow.top);

			int nWidthHeight = 20;  
			// A 20 by 20 square at the bottom-right corner counts as the size grip.
			Rectangle rBottomRight = new Rectangle (rWindow.right - nWidthHeight, rWindow.bottom- nWidthHeight, nWidthHeight, nWidthHeight);
			bool bSizeGripHit = rBottomRight.Contains(pMenu);

			// The low four bits of the WM_SYSCOMMAND code are masked off before it is compared
			// with the SC_ constants.
			uint msgCode = (uint)((int)WParam & 0xFFF0);
			if (msgCode == SC_SIZE) 
			{
				// For SC_SIZE, only a 10 pixel strip along one edge is accepted, and for LEFT and
				// TOP the grip is not. For example, with LEFT and a window spanning x 200..1920,
				// the strip is 200..210.
				int nSizingWidth = 10;
				switch (m_dockPos) 
				{
					case DESKTOPDOCKPOS.LEFT:
						rWnd.Width = nSizingWidth;	 
						bSizeGripHit = false;
						break;
					case DESKTOPDOCKPOS.RIGHT:
						rWnd.X = rWnd.Right - nSizingWidth;
						rWnd.Width = nSizingWidth;	 
						break;
					case DESKTOPDOCKPOS.TOP:
						rWnd.Height= nSizingWidth;	 
						bSizeGripHit = false;
						break;
					case DESKTOPDOCKPOS.BOTTOM:
						rWnd.Y= rWnd.Bottom - nSizingWidth;	 
						rWnd.Height= nSizingWidth;	 
						break;
				}
			
				if (!rWnd.Contains(pMenu) && !bSizeGripHit) return true;
			}

			// SC_MOVE is accepted only within the top 50 pixels of the window.
			if (msgCode  == SC_MOVE) 
			{
				rWnd.Height= 50;
				if (!rWnd.Contains(pMenu)) return true;
			}
			return false;
		}

		/// <summary>
		/// Only a DOCKPOSCHANGED notice is acted on: LParam holds the new position, and the client
		/// re-docks at once.
		/// </summary>
		public void OnMsgFromManager(ref Message msg)
		{
			if (!IsWindow(m_hWndManager)) return;
			DESKTOPDOCKMSG dockMsg = (DESKTOPDOCKMSG)(int)msg.WParam;
			if (dockMsg != DESKTOPDOCKMSG.DOCKPOSCHANGED) return;
			m_dockPos = (DESKTOPDOCKPOS)(int)msg.LParam;
			resizeClientToManager();
		}

		/// <summary>
		/// Runs during a drag. It sets the flag read by OnWindowPosChanging and pins every edge of
		/// the drag rectangle except the one facing the manager to the working area. With NONE the
		/// rectangle is written back unchanged.
		/// </summary>
		public void OnMoving(IntPtr WParam, IntPtr LParam)
		{
			m_bWmMoving = true;
			RECT r = (RECT)Marshal.PtrToStructure(LParam,typeof(RECT));
			Rectangle rDesktop = SystemInformation.WorkingArea;
	 	
			switch (m_dockPos) 
			{
				case DESKTOPDOCKPOS.LEFT:
					r.right = rDesktop.Right;
					r.top = rDesktop.Top;
					r.bottom = rDesktop.Bottom;
					break;
				case DESKTOPDOCKPOS.RIGHT:
					r.left = rDesktop.Left;
					r.top = rDesktop.Top;
					r.bottom = rDesktop.Bottom;
					break;
				case DESKTOPDOCKPOS.TOP:
					r.bottom = rDesktop.Bottom;
					r.left = rDesktop.Left;
					r.right = rDesktop.Right;
					break;
				case DESKTOPDOCKPOS.BOTTOM:
					r.top = rDesktop.Top;
					r.left = rDesktop.Left;
					r.right = rDesktop.Right;
					break;
			}
	 
			Marshal.StructureToPtr(r,LParam,false);
		}

		/// <summary>
		/// Maps border hit-test codes while docked so that only the edge facing the manager sizes
		/// the window. With LEFT, for example, HTLEFT, HTTOPLEFT and HTBOTTOMLEFT give HTLEFT,
		/// while HTRIGHT or HTTOPRIGHT give HTNOWHERE. Non-border codes pass through unchanged.
		/// </summary>
		public uint OnNcHitTest(uint ht)
		{
			if (m_dockPos == DESKTOPDOCKPOS.NONE) return ht;

			uint htWhere;
			switch (ht) 
			{
				case HTTOPLEFT:
				case HTTOPRIGHT:
				case HTBOTTOMLEFT:
				case HTBOTTOMRIGHT:
				case HTLEFT:
				case HTRIGHT:
				case HTTOP:
				case HTBOTTOM:
					switch (m_dockPos) 
					{
						case DESKTOPDOCKPOS.TOP :
							htWhere = HTTOP;
							break;
						case  DESKTOPDOCKPOS.LEFT:
							htWhere = HTLEFT;
							break;
						case DESKTOPDOCKPOS.RIGHT:
							htWhere = HTRIGHT;
							break;
						case DESKTOPDOCKPOS.BOTTOM:
							htWhere = HTBOTTOM;
							break;
						default:
							return ht;
					}
					
					if (ht == htWhere) return ht;

					switch (htWhere) 
					{
						case HTTOP:
							if (ht == HTTOPLEFT || ht == HTTOPRIGHT) return htWhere;
							break;
						case HTBOTTOM:
							if ( ht == HTBOTTOMLEFT || ht == HTBOTTOMRIGHT) return htWhere;
							break;
						case HTLEFT:
							if (ht == HTTOPLEFT || ht == HTBOTTOMLEFT) return htWhere;
							break;
						case HTRIGHT:
							if (ht == HTTOPRIGHT || ht == HTBOTTOMRIGHT) return htWhere;
							break;
					}
					return HTNOWHERE;

				default:
					return ht;
			}
		}
		#endregion

		#region MemberVariable
		/// <summary>
		/// This name is registered with RegisterWindowMessage and has to match the manager's name
		/// to yield the same id.
		/// </summary>
		protected const string m_desktopDockingMessageName = "Lanverex52.DesktopDocking";
		/// <summary>
		/// FindWindow uses this window class to locate the manager.
		/// </summary>
		protected const string m_desktopDockingManagerWndClassName = "Lanverex52:SpmWClass";
		/// <summary>
		/// The client's placement is saved and restored under this key.
		/// </summary>
		protected const string m_mainWindowKey = "MainWnd";

		public const uint WM_WINDOWPOSCHANGING  = 0x0046;
		public const uint WM_WINDOWPOSCHANGED	= 0x0047;
		public const uint WM_SYSCOMMAND  		= 0x0112;
		public const uint WM_MOVING				= 0x0216;
		public const uint WM_SIZING				= 0x0214;
		public const uint SC_SIZE				= 0xF000;
		public const uint SC_MOVE				= 0xF010;
		public const uint WM_NCHITTEST		    = 0x0084;
		
		protected const uint SWP_NOSIZE			= 0x0001;
		protected const uint SWP_NOMOVE			= 0x0002;
		protected const uint SWP_NOZORDER		= 0x0004;
		protected const uint SWP_NOACTIVATE		= 0x0010;

		protected const uint HTNOWHERE			= 0;
		protected const uint HTLEFT				= 10;
		protected const uint HTRIGHT			= 11;
		protected const uint HTTOP				= 12;
		protected const uint HTTOPLEFT			= 13;
		protected const uint HTTOPRIGHT			= 14;
		protected const uint HTBOTTOM			= 15;
		protected const uint HTBOTTOMLEFT		= 16;
		protected const uint HTBOTTOMRIGHT		= 17;
		protected const uint HTBORDER			= 18;


		/// <summary>
		/// Holds the id from RegisterWindowMessage; it is zero until Subscribe runs.
		/// </summary>
		protected uint			m_desktopDockingMsg;
		protected Form			m_clientForm ;
		protected IntPtr		m_hWndClient ;
		/// <summary>
		/// Zero when no manager was found, before Subscribe and after Unsubscribe.
		/// </summary>
		protected IntPtr		m_hWndManager ;
		protected DESKTOPDOCKPOS m_dockPos;
		/// <summary>
		/// Set when the client was seen maximized or minimized, and cleared by OnWindowPosChanged
		/// when it re-docks.
		/// </summary>
		protected bool			m_bWasZoomedOrIconic;
		protected string        m_appName;
		/// <summary>
		/// Set by OnMoving and cleared by OnWindowPosChanging.
		/// </summary>
		protected bool			m_bWmMoving;
		#endregion

		#region Utility

		/// <summary>
		/// True only when the rectangle extends strictly beyond the working area on all four sides.
		/// </summary>
		protected bool IsMaximize(ref Rectangle rWnd, ref Rectangle rDesktop )
		{
			bool bIsMax =  (rWnd.Left < rDesktop.Left &&
				rWnd.Top < rDesktop.Top &&
				rWnd.Right > rDesktop.Right &&
				rWnd.Bottom > rDesktop.Bottom);
			return bIsMax;
		}
		protected bool IsMinimize(ref Rectangle rWnd, ref Rectangle rDesktop)
		{
			// A top-left corner of exactly -32000,-32000 counts as minimized.
			bool bIsMin = rWnd.Left == -32000 && rWnd.Top == -32000 ;
			return bIsMin;
		}
		/// <summary>
		/// Places the client in the working area beside the manager's current window rectangle.
		/// Nothing happens if the manager is gone, maximized or minimized, and NONE restores the
		/// saved placement instead. The full height is one pixel less than the working area, as in
		/// OnWindowPosChanging.
		/// </summary>
		protected void resizeClientToManager()
		{
			if (!IsWindow(m_hWndManager) ||
				(IsZoomed(m_hWndManager) || IsIconic(m_hWndManager))) return;

			RECT wndManager = new RECT();
			GetWindowRect(m_hWndManager,out wndManager);		
			Rectangle rDesktop = SystemInformation.WorkingArea;

			int x = rDesktop.Left;
			int y = rDesktop.Top;
			int cx= rDesktop.Right - rDesktop.Left;
			int cy = rDesktop.Bottom - rDesktop.Top - 1;

			switch (m_dockPos) 
			{
				case  DESKTOPDOCKPOS.LEFT:
					x = wndManager.right;
					cx = rDesktop.Right - wndManager.right;
					break;

				// For example, a working area starting at 0 and a manager left edge at 1600 give
				// x=0 and cx=1600 at full height.
				case  DESKTOPDOCKPOS.RIGHT:
					cx = wndManager.left - rDesktop.Left;
					break;

				case  DESKTOPDOCKPOS.TOP :
					y = wndManager.bottom;
					cy = rDesktop.Bottom - wndManager.bottom - 1;
					break;

				// With the manager at the bottom, the height runs from the desktop top down to the
				// manager's top edge.
				case  DESKTOPDOCKPOS.BOTTOM:
					cy = wndManager.top - rDesktop.Top;
					break;

				default:
					LanverexLib.RestoreWindowPlacement(m_clientForm, m_appName, m_mainWindowKey, true) ;
					return;
			}			
			MoveWindow(m_hWndClient,x,y,cx,cy,true);
		}
		#endregion
	}
}
