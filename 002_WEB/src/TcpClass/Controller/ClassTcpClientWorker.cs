/*
 * Subclasses ClassTcpClientBase with overrides that each return true at once, without reading
 * buffTX or delay.
 */
using TunFace;

namespace TcpClass.Controller
{
    public class ClassTcpClientWorker : ClassTcpClientBase
    {
        bool Busy = false;
        /// <summary>
        /// Marked volatile so each read sees the latest write from any thread, without a lock.
        /// </summary>
        volatile bool FisWaiting = false;
        public ClassTcpClientWorker()
        {
        }
        public override bool isWorking()
        {
            return true;
        }
        public override void ClearWait()
        {
        }

        public override bool SendAndNOReturn(byte[] buffTX)
        {
            return true;
        }
        /// <summary>
        /// Returns true whatever delay and buffTX hold; no reply is awaited or read.
        /// </summary>
        public override bool SendAndReturn(int delay, byte[] buffTX)
        {
            return true;
        }

        /// <summary>
        /// Private, like WaitReturnx below; both return true and ignore delay.
        /// </summary>
        bool WaitReturn(int delay)
        {
            return true;
        }
        bool WaitReturnx(int delay)
        {
            return true;
        }
    }
}
