using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using log4net;
using System.Windows.Forms;


namespace 隧道施工人员安全管理系统_WEB_
{
    public class DaemonService
    {
        /// <summary>
        /// Taken from the folder of the running executable and passed to UninstallService as the
        /// service file path.
        /// </summary>
        private string serviceFilePath = Application.StartupPath;
        private string serviceName = "隧道施工人员安全管理系统(WEB)";
        public bool Init()
        {
            
            return true;
        }


        public bool InstallService()
        {
            
            return true;
        }

        public void StartService()
        {
           
        }

        public void StopService()
        {
            
         }

        public bool UnInstallServices()
        {
            // Returns false both when no service is found and when a step throws, so a caller
            // cannot tell the two cases apart.
            if (IsServiceExisted(serviceName) == true)
            {
                try
                {


                    // Stop runs before uninstall; if it throws, uninstall is skipped and the
                    // method returns false.
                    ServiceStop(serviceName);

                    UninstallService(serviceFilePath);

                }
                catch
                {
                    return false;
                }
                return true;

            }

            return false;

        }
        #region Private functions  

        private bool IsServiceExisted(string serviceName)
        {
            return true;
        }

        private void InstallService(string serviceFilePath)
        {
        }

        private void UninstallService(string serviceFilePath)
        {
        }

        private void ServiceStart(string serviceName)

        {
        }

        private void ServiceStop(string serviceName)
        {
        }

        #endregion

    }

    public class RunningInstance
    {
        /// <summary>
        /// ShowWindowAsync posts the show request to the target window's thread without waiting for
        /// it to respond.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static System.Diagnostics.Process RunningCheck()
        {
            return null;
        }

        public static void HandleRunningInstance(System.Diagnostics.Process instance)
        {
        }

    }


}
