/*
 * Answers controller requests to read a run of timer or counter values by asking an application
 * hook for them. The request is checked for size and for a hook, then decoded into opcode, count
 * and start address. The hook's integers are written back four bytes each, and any mismatch or
 * exception becomes a NAK.
 */
using System;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
	/// <summary>
  /// <p>
  /// handles the requests for RTC timer status
  /// reading of timer status RTC		0x06
  /// reading of timer status COUNTER	0x00
  /// reading of timer status TMIN		0x07     
  /// 
  /// D0:Read Opcode
  ///   0x06 read Timer status RTC.
  ///	  0x00 read Timer status COUNTER.
  /// 0x07 read Timer status TMIN.
  /// 
  /// D1: Nr of timers to read,
  /// D2+3: Address of first timer
  /// 
  /// PCD answers with array of timers
  /// </p>
	/// </summary>
	public class PcdRdRTC_Telegram: ISBSlaveRequestHandler
	{
    public static byte[] CMD_IDs={0x06,0x00,0x07};
    public static int SIZE=4;//D0..D2+3

    public delegate int[] DOnPcdRdRTC(char iType, int iAddress, int nbr);

    private DOnPcdRdRTC m_OnPcdRdRTC;
    
      /// <summary>
      /// user provided event hook, is called when PcdRdCounter is received.
      /// input parameters: type: 'R'=RTC,'C'=COUNTER,'T'=TIMER
      ///                   address
      ///                   nbr
      /// output parameters:value
      /// </summary>
    
    public DOnPcdRdRTC OnPcdRdRTC
    {
      get {return m_OnPcdRdRTC;}
      set {m_OnPcdRdRTC=value;}
    }

    #region ctor & dtor
    
    public PcdRdRTC_Telegram()
		{
		}
    ~PcdRdRTC_Telegram()
    {
    }
    #endregion ctor & dtor
    public IRequest HandleSBusRequest(IRequest iRequest)
    {
      if(SIZE!=iRequest.DataSize)
      {
        return PcdUtils.CreateNakResponse(iRequest);//not enough data in request
      }
      if(null==m_OnPcdRdRTC) 
      {
        return PcdUtils.CreateNakResponse(iRequest);//request not supported
      }
      CRequestDecoder dec=new CRequestDecoder(iRequest);
      byte op=0;
      // D1 holds the count minus one, so 0 asks for one timer and 31, the largest accepted, asks
      // for 32.
      byte nbr_1=0;/* 1- -> 0- */
      // The address is popped as a 16-bit value, matching the two bytes D2+3.
      short addr=0;
      dec.pop(ref op);
      dec.pop(ref nbr_1);
      dec.pop(ref addr);   
      if(nbr_1>31) // 32 is max nbr_1 for RTC or counter
      {
        return PcdUtils.CreateNakResponse(iRequest);//request not supported
      }
      IRequest aResponse=null;
      try
      {
        char type='\0'; 
        // The dispatcher routes only the three listed opcodes here; any other value would leave
        // type as '\0'.
        switch(op)
        {           
          case 0x06:type = 'R';break; /* Timer status RTC */
          case 0x00:type = 'C'; break; /* Timer status COUNTER */
          case 0x07: type = 'T'; break; /* Timer status TMIN */        
        }
        byte nbr=(byte)(nbr_1+1);
        int[] data=m_OnPcdRdRTC(type,addr&0xFFFF,nbr);
        // Example: D1=4 gives nbr 5, so the hook must return exactly 5 values and the reply holds
        // 5*4=20 bytes; a null array or any other length is answered with a NAK.
        if(null!=data&&nbr==data.Length)
        {   
          aResponse = new CRequest(iRequest,RequestType.SBUS_RESP,(byte[])null);
          CRequestBuilder inf=new CRequestBuilder(aResponse,nbr*4);
          for(int i=0;i<nbr;++i)
          {
            inf.push(data[i]);
          }
        }
        else
        {
					return PcdUtils.CreateNakResponse(iRequest);//request not supported by application
        }
      }
      catch(Exception)
      {
        // An exception from the hook or while building the reply is turned into a NAK rather than
        // passed to the caller.
        aResponse=PcdUtils.CreateNakResponse(iRequest);//application raised exception while answering request
      }
      return aResponse;
    }
  }
}
