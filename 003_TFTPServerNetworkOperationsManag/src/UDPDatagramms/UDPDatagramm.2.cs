/*
 * Declares the datagram contract and the TFTP vocabulary: opcodes as numbered in a packet's second
 * byte, transfer modes, and option names whose ToString text is matched when parsing and building
 * OACKs.
 */
namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public interface IUDPDatagramm
    {
        TFTPOpcodes Opcode { get; set; }
        int Length { get; set; }
        void ParseDatagramm(byte[] datagrammData);
    }

    public enum TFTPOpcodes
    {
        RRQ = 1,
        WRQ = 2,
        DATA = 3,
        ACK = 4,
        ERROR = 5,
        OACK = 6
    }

    public enum TFTPModes
    {
        netascii = 1,
        octet = 2,
        mail = 3
    }    

    public enum UDPDatagrammParameterNames
    {
        timeout,
        tsize,
        size,
        blksize
    }
}
