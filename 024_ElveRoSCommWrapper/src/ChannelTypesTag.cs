/*
 * Numbers the channel kinds from 1 upward; MAX_DEFAULT_CHANNEL aliases the last one, value 8.
 */
namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// Channel types.
	/// </summary>
	public enum ChannelTypesTag
	{
		CHANNEL_PGU				= 1,
		CHANNEL_SBUS,
		CHANNEL_PC104,
		CHANNEL_BUES,
		CHANNEL_SBUS_MODEM,
		CHANNEL_SOCKET,
		CHANNEL_SBUS_USB,
		CHANNEL_PROFI_SBUS,
		MAX_DEFAULT_CHANNEL		= CHANNEL_PROFI_SBUS
	} ;

}
