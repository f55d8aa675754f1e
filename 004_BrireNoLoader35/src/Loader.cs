/*
 * An AutoCAD extension that tries to obtain an IBrireNoApp from Update.Class1.UpdateVaLoadDLL when
 * it initializes, keeping any error as an alert. Either command retries that load if no app is
 * held, then shows the app's form or asks the user to check for an update.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using BrireNo.Contracts;
using System;

namespace BrireNo.Loader35
{
    public class Loader : IExtensionApplication
    {
        /// <summary>
        /// Static, so every Loader instance, including any that runs a command, shares the app
        /// loaded at startup.
        /// </summary>
        private static IBrireNoApp _app; 

        private string fileNameActiveTxt = "activeSYVENIX.txt";

        public void Initialize()
        {
            try
            {
                _app = Update.Class1.UpdateVaLoadDLL(fileNameActiveTxt);
            }
            catch (System.Exception ex)
            {
                Application.ShowAlertDialog("Lỗi khi khởi tạo Loader: " + ex.Message);
            }
        }

        public void Terminate()
        {
            // không cần dọn gì
        }

        [CommandMethod("hkn")]
        [CommandMethod("sn")]
        public void CmdHK()
        {
            // Retries a startup load that threw or returned null; an exception here alerts and
            // ends the command.
            if (_app == null)
            {
                try
                {
                    _app = Update.Class1.UpdateVaLoadDLL(fileNameActiveTxt);
                }
                catch (System.Exception ex)
                {
                    Application.ShowAlertDialog("Lỗi khi khởi tạo Loader: " + ex.Message);
                    return;
                }
            }
            
            // Still null when the load returned null without throwing.
            if (_app != null)
            {
                _app.ShowFormSN();
            }
            else
            {
                Application.ShowAlertDialog(
                    "Vui lòng kiểm tra cập nhật phiên bản mới"
                );
            }
        }
    }
}
