namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    /// <summary>
    /// Base for all protocol packets; subclasses fill their own fields in ParseDatagramm from the
    /// raw bytes.
    /// </summary>
    public abstract class UDPDatagramm : IUDPDatagramm
    {
        #region Private Fields
        /// <summary>
        /// ERRORDatagramm checks this before parsing, so it has to be assigned first.
        /// </summary>
        private TFTPOpcodes _opCode;
        private int _length;
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Parse byte[] datagram to datagram object field
        /// </summary>
        /// <param name="datagrammData"></param>
        public abstract void ParseDatagramm(byte[] datagrammData);
        #endregion

        #region Public Properties

        /// <summary>
        /// Opcode
        /// </summary>
        public TFTPOpcodes Opcode
        {
            get { return _opCode;  }
            set { _opCode = value; }
        }

        /// <summary>
        /// Length of datagram is bytes
        /// </summary>
        public int Length
        {
            get { return _length;  }
            set { _length = value; }
        }
        #endregion
    }
}
