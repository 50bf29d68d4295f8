/*
 * The frames between the Profi-S-Bus plug-in (016) and its FDL gateway on TCP: an 8-byte message
 * header (receiver, sender, length of the data after the header, message number, answer,
 * fault, command, extension), and in a data reply from a station the FDL part before the
 * Ether-S-Bus header, of which the plug-in reads the station's source SAP.
 */
using ElveRo.CALLAREL.NorviLix.Serialize;

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    public class MessageHeader : CSerialize
    {
        public const int SIZE = 8;

        public byte msg_rx;
        public byte msg_tx;
        public byte msg_ln;
        public byte msg_nr;
        public byte msg_a;
        public byte msg_f;
        public byte msg_b;
        public byte msg_e;

        public override int GetSize()
        {
            return SIZE;
        }

        public override byte[] Serialize()
        {
            return new byte[] { msg_rx, msg_tx, msg_ln, msg_nr, msg_a, msg_f, msg_b, msg_e };
        }

        public override void Deserialize(byte[] buffer)
        {
            msg_rx = buffer[0];
            msg_tx = buffer[1];
            msg_ln = buffer[2];
            msg_nr = buffer[3];
            msg_a = buffer[4];
            msg_f = buffer[5];
            msg_b = buffer[6];
            msg_e = buffer[7];
        }

        public override string ToString()
        {
            return string.Format("rx={0:X2} tx={1:X2} ln={2} nr={3} a={4:X2} f={5:X2} b={6:X2} e={7:X2}",
                msg_rx, msg_tx, msg_ln, msg_nr, msg_a, msg_f, msg_b, msg_e);
        }
    }

    /// <summary>
    /// The FDL part of a data reply: the replying station's source SAP first; the plug-in reads no
    /// other byte of it.
    /// </summary>
    public class FDL_Data_Reply_Ind : CSerialize
    {
        public const int SIZE = 8;

        public byte bSsap;

        public override int GetSize()
        {
            return SIZE;
        }

        public override byte[] Serialize()
        {
            byte[] buffer = new byte[SIZE];
            buffer[0] = bSsap;
            return buffer;
        }

        public override void Deserialize(byte[] buffer)
        {
            bSsap = buffer[0];
        }
    }
}
