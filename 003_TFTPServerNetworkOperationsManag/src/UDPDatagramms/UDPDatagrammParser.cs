/*
 * Turns a received byte array into a typed datagram: it reads the opcode from the second byte,
 * picks the class, sets Opcode and Length, and lets that class parse the same bytes. ACK and OACK
 * share ACKDatagramm, and requests go to UDPRequestDatagramm.
 */
using System;
using TFTPServer.NetworkOperationsManager.Properties;

namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public static class UDPDatagrammParser
    {
        /// <summary>
        /// It parse datagramm and creates suitable instance according to opcode
        /// </summary>
        /// <param name="datagrammData">incoming datagramm</param>
        /// <returns></returns>
        public static UDPDatagramm Parse(byte[] datagrammData)
        {
            // The opcode is read first, so an unknown opcode throws before any object is created.
            // An array shorter than two bytes throws IndexOutOfRangeException.
            var opcode = GetOpcodeFromDatagramm(datagrammData);
            var datagrammLength = GetDatagrammLength(datagrammData);

            UDPDatagramm datagramm;

            switch(opcode)
            {
                case TFTPOpcodes.ACK:
                case TFTPOpcodes.OACK:
                    datagramm = new ACKDatagramm { Opcode = opcode, Length = datagrammLength };
                    datagramm.ParseDatagramm(datagrammData);
                    break;

                case TFTPOpcodes.ERROR:
                    datagramm = new ERRORDatagramm { Opcode = opcode, Length = datagrammLength };
                    datagramm.ParseDatagramm(datagrammData);
                    break;

                case TFTPOpcodes.DATA:
                    datagramm = new DATADatagramm { Opcode = opcode, Length = datagrammLength };
                    datagramm.ParseDatagramm(datagrammData);
                    break;

                // Only RRQ and WRQ reach this branch, since GetOpcodeFromDatagramm throws for
                // every other value.
                default:
                    datagramm = new UDPRequestDatagramm { Opcode = opcode, Length = datagrammLength };
                    datagramm.ParseDatagramm(datagrammData);
                    break;
            }

            return datagramm;
        }

        private static int GetDatagrammLength(byte[] datagrammData)
        {
            // Length is the whole array, including the two opcode bytes.
            return datagrammData.Length;
        }

        /// <summary>
        /// Get type of datagramm according to the byte sequence.
        /// </summary>
        /// <param name="datagrammData"></param>
        /// <returns></returns>
        private static TFTPOpcodes GetOpcodeFromDatagramm(byte[] datagrammData)
        {
            // The first byte is never inspected: {0,3,...} and {7,3,...} both read as DATA.
            var opcode = datagrammData[1];
            switch (opcode)
            {
                case 1:
                    return TFTPOpcodes.RRQ;
                case 2:
                    return TFTPOpcodes.WRQ;
                case 3:
                    return TFTPOpcodes.DATA;
                case 4:
                    return TFTPOpcodes.ACK;
                case 5:
                    return TFTPOpcodes.ERROR;
                case 6:
                    return TFTPOpcodes.OACK;
                default:
                    // A plain Exception is thrown, and its message includes the raw byte value.
                    throw new Exception(String.Format(Resources.UDPDatagrammParser_GetOpcodeFromDatagramm_Error__Opcode_can_not_be_parsed_properly_from_value__0_, datagrammData[1]));
            }
        }
    }
}
