/*
 * Event data holding one boolean, set by the constructor and changeable afterwards, that tells
 * handlers whether to pause background communication.
 */
using System;

namespace TALTEDEX.PlugIn
{
    public class PauseBackgroundCommunicationEventArgs : EventArgs
    {
        public bool Pause { get; set; }

        public PauseBackgroundCommunicationEventArgs(Boolean Pause)
        {
            this.Pause = Pause;
        }
    }
}
