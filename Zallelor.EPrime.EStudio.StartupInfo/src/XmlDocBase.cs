/*
 * Gives the XML readers a shared way to report messages: RaiseMessageToUser wraps the text and an
 * error flag in MessageToUserEventArgs and invokes the public MessageToUser delegate.
 */
using System;

namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    public abstract class XmlDocBase {
        public EventHandler<MessageToUserEventArgs> MessageToUser;

        /// <summary>
        /// With no handler attached the message is dropped.
        /// </summary>
        protected void RaiseMessageToUser(string message, bool isError) {
            if (MessageToUser != null)
                MessageToUser(this,new MessageToUserEventArgs(message,isError));
        }

        public class MessageToUserEventArgs : EventArgs {
            public MessageToUserEventArgs(string message, bool isError) {
                Message = message;
                IsError = isError;
            }
            public string Message { get; private set; }
            public bool IsError { get; private set; }
        }
    }
}
