/*
 * Describes a request record with its data, sizes, address, flags, command kind and transaction
 * id, which can serialise itself through ToByteArray.
 */
namespace ElveRo.CALLAREL.NorviLix.Interfaces
{
	public interface IRequest
    {
		byte[] Data { get; set; }
		int RxCount { get; set; }
		int SBusAddress { get; set; }
		RequestFlags Flags {get; set;}
		RequestType Command { get; set;}
        int Size { get; }
        int DataSize {get;}
        int PcdConn { get; set; }
		int TransacionID { get; set; }
		byte[] ToByteArray();
        string ToString();
    }
}
