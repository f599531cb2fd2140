/*
 * Registers the running executable as an automatically started Windows service through sc.exe,
 * controls that service with ServiceController, and finds another running copy of the program so
 * its window can be brought forward. Each public service method first checks with IsServiceExisted
 * whether a service by serviceName exists. Init installs the service only when it is missing and
 * then starts it. InstallService deletes any existing registration before creating a new one, and
 * UnInstallServices stops the service before deleting it. An sc.exe failure reaches callers as the
 * exception thrown by RunSc; the bool methods turn it into false, while StartService and
 * StopService let it propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using log4net;
using System.Windows.Forms;


namespace 隧道施工人员安全管理系统_WEB_
{
    public class DaemonService
    {
        /// <summary>
        /// The running executable, registered as the service's program.
        /// </summary>
        private string serviceFilePath = Application.ExecutablePath;
        /// <summary>
        /// The same name is used for sc.exe create and delete and for every ServiceController, and
        /// IsServiceExisted matches it ignoring case.
        /// </summary>
        private string serviceName = "隧道施工人员安全管理系统(WEB)";
        /// <summary>
        /// Installs the service when it is missing and starts it.
        /// </summary>
        public bool Init()
        {
            try
            {
                // An existing registration is kept as it is, even if its binPath names another
                // executable; ServiceStart does nothing when the service is not Stopped.
                if (IsServiceExisted(serviceName) == false)
                {
                    InstallService(serviceFilePath);
                }
                ServiceStart(serviceName);
            }
            catch
            {
                // Any failure returns false without detail, whether sc.exe exits non-zero, the
                // start fails, or the 30 s wait runs out.
                return false;
            }
            return true;
        }


        public bool InstallService()
        {
            try
            {
                if (IsServiceExisted(serviceName) == true)
                {
                    // Deleting first means create meets no existing service of that name.
                    UninstallService(serviceFilePath);
                }
                InstallService(serviceFilePath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void StartService()
        {
            // Does nothing when no such service exists; failures are not caught here.
            if (IsServiceExisted(serviceName) == true)
            {
                ServiceStart(serviceName);
            }
        }

        public void StopService()
        {
            if (IsServiceExisted(serviceName) == true)
            {
                ServiceStop(serviceName);
            }
         }

        public bool UnInstallServices()
        {
            if (IsServiceExisted(serviceName) == true)
            {
                try
                {


                    // Stop waits up to 30 s for Stopped before the registration is deleted.
                    ServiceStop(serviceName);

                    UninstallService(serviceFilePath);

                }
                catch
                {
                    return false;
                }
                return true;

            }

            // Also false when no service existed, so callers cannot tell this case from a failed
            // uninstall.
            return false;

        }
        #region Private functions  

        private bool IsServiceExisted(string serviceName)
        {
            // Lower-casing both sides makes the match case-insensitive; the service list is read
            // again on every call.
            return ServiceController.GetServices().Any(sc => sc.ServiceName.ToLower() == serviceName.ToLower());
        }

        /// <summary>
        /// Registers the program with the service control manager (sc.exe), started automatically.
        /// </summary>
        private void InstallService(string serviceFilePath)
        {
            // The path is wrapped in escaped quotes so that a path with spaces stays one path,
            // e.g. binPath= "\"C:\My App\x.exe\"". sc.exe needs the space after "binPath=" and
            // "start=".
            RunSc($"create \"{serviceName}\" binPath= \"\\\"{serviceFilePath}\\\"\" start= auto");
        }

        private void UninstallService(string serviceFilePath)
        {
            RunSc($"delete \"{serviceName}\"");
        }

        private void RunSc(string arguments)
        {
            // Runs without a shell or console window; output is not captured, so only the exit
            // code is checked.
            using (Process sc = Process.Start(new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                sc.WaitForExit();
                if (sc.ExitCode != 0)
                {
                    // The message carries the arguments and exit code, e.g. "sc.exe delete "…":
                    // 1060".
                    throw new InvalidOperationException($"sc.exe {arguments}: {sc.ExitCode}");
                }
            }
        }

        private void ServiceStart(string serviceName)

        {
            using (ServiceController control = new ServiceController(serviceName))
            {
                // Only a Stopped service is started; pending or paused states are left alone.
                if (control.Status == ServiceControllerStatus.Stopped)
                {
                    control.Start();
                    // Throws if Running is not reached within 30 s.
                    control.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
        }

        private void ServiceStop(string serviceName)
        {
            using (ServiceController control = new ServiceController(serviceName))
            {
                // Only a Running service is stopped.
                if (control.Status == ServiceControllerStatus.Running)
                {
                    control.Stop();
                    control.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
        }

        #endregion

    }

    public class RunningInstance
    {
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Another running process of this program (same process name, other id), or null.
        /// </summary>
        public static System.Diagnostics.Process RunningCheck()
        {
            Process current = Process.GetCurrentProcess();
            // under Mono the other instances bear the runtime's name (mono-sgen); their command line names the program
            string program = Path.GetFileName(Application.ExecutablePath);
            // Candidates are processes named like this one or like its main module file without
            // extension. Any process other than this one counts if it has the same process name or
            // if its /proc command line contains the program file name. Where /proc does not
            // exist, only the name match applies.
            return Process.GetProcessesByName(current.ProcessName)
                .Concat(Process.GetProcessesByName(Path.GetFileNameWithoutExtension(current.MainModule.FileName)))
                .FirstOrDefault(p => p.Id != current.Id && (p.ProcessName == current.ProcessName
                    || File.Exists($"/proc/{p.Id}/cmdline") && File.ReadAllText($"/proc/{p.Id}/cmdline").Contains(program)));
        }

        /// <summary>
        /// Shows the window of the other instance (SW_SHOWNORMAL) and brings it to the front.
        /// </summary>
        public static void HandleRunningInstance(System.Diagnostics.Process instance)
        {
            // ShowWindowAsync posts the request and does not wait for the other process.
            ShowWindowAsync(instance.MainWindowHandle, 1);
            SetForegroundWindow(instance.MainWindowHandle);
        }

    }


}
