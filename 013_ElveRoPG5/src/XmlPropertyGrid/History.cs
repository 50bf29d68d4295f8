/*
 * Keeps bounded undo and redo lists of snapshot objects, with the newest entry at index 0 of each
 * list. The caller passes its current state into Undo or Redo and gets back the state to restore.
 */
using System.Collections;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Summary description for History.
	/// </summary>
	public class History
	{
		private ArrayList undoStack;
		private ArrayList redoStack;
		private int iStackCapacity;

		public History() : this(XPG_Global.iHISTORY_DEFAULTCAPACITY)
		{}

		public History(int iStackCapacity)
		{
			this.iStackCapacity=iStackCapacity;
			this.undoStack=new ArrayList(this.iStackCapacity);
			this.redoStack=new ArrayList(this.iStackCapacity);
		}

		/// <summary>
		/// When full, the entry at index capacity-1 is dropped before the insert. For example, with
		/// capacity 3, [C,B,A] plus D gives [D,C,B]. Any new store clears the redo list.
		/// </summary>
		public void Store(object objectToStore)
		{
			// remove oldest entry if the buffer is full
			if(undoStack.Count>=iStackCapacity)
				undoStack.RemoveAt(iStackCapacity-1);
			// store the new object in the buffer
			undoStack.Insert(0,objectToStore);
			// clear the redo buffer
			redoStack.Clear();
		}

		/// <summary>
		/// When the undo list is empty, this returns null and the given object is not pushed onto
		/// the redo list.
		/// </summary>
		public object Undo(object objectToUndo)
		{
			object objectTemp=null;
			if(undoStack.Count>0)
			{
				redoStack.Insert(0,objectToUndo);
				objectTemp=undoStack[0];
				undoStack.RemoveAt(0);
			}
			return objectTemp;
		}

		public object Redo(object objectToRedo)
		{
			object objectTemp=null;
			if(redoStack.Count>0)
			{
				if(undoStack.Count>=iStackCapacity)
					undoStack.RemoveAt(iStackCapacity-1);
				undoStack.Insert(0,objectToRedo);
				objectTemp=redoStack[0];
				redoStack.RemoveAt(0);
			}
			return objectTemp;
		}

		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
		}

		public bool CanUndo
		{
			get
			{
				if(undoStack.Count>0)
					return true;
				else
					return false;
			}
		}

		public bool CanRedo
		{
			get
			{
				if(redoStack.Count>0)
					return true;
				else
					return false;
			}
		}
	}
}
