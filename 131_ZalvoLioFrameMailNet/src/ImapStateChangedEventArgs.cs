namespace ZalvoLio.Frame.Mail.Net {
    using System;

    /// <summary>
    /// Provides data for the <b>StateChanged</b> event.
    /// </summary>
    [Serializable]
    public class ImapStateChangedEventArgs : EventArgs {

        #region Fields

        private ImapState _newState;
        private ImapState _oldState;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of this class with specified values.
        /// </summary>
        public ImapStateChangedEventArgs(ImapState oldState, ImapState newState) {
            _oldState = oldState;
            _newState = newState;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value specifying the new state of the connection.
        /// </summary>
        public ImapState NewState {
            get {
                return _newState;
            }
        }

        /// <summary>
        /// Gets a value specifying the original state of the connection.
        /// </summary>
        public ImapState OldState {
            get {
                return _oldState;
            }
        }

        #endregion
    }
}
