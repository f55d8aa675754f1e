/*
 * An AutoCAD extension that, on Initialize, asks Class1.UpdateVaLoadDLL for an IBrireNoApp and
 * keeps it in a static field. The hkn and sn commands retry that load while the field is null,
 * then show the app's serial form. Load failures become alert dialogs rather than exceptions.
 */
using System;
using BrireNo.Contracts;
using BrireNo.Update;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime; // để phải tạo IExtensionApplication Initialize() [CommandMethod ("hkn")]
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace BrireNo.Loader48
{
    public class Loader : IExtensionApplication
    {
        string fileNameActiveTxt = "activeSYVENIX.txt";
        /// <summary>
        /// Static, so an app set in Initialize is still seen by CmdHK even on another Loader
        /// instance; null means no load has produced an app yet.
        /// </summary>
        static IBrireNoApp _app;
        
        public void Initialize()
        {
            try
            {
                _app = Class1.UpdateVaLoadDLL(fileNameActiveTxt);
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Lỗi khi khởi tạo Loader: " + ex.Message);
            }
        }
        public void Terminate() {
        }
        [CommandMethod("hkn")]
        [CommandMethod("sn")]
        public void CmdHK()
        {
            // As in Initialize, a failed retry becomes an alert instead of reaching the command.
            if (_app == null)
            {
                try { _app = Class1.UpdateVaLoadDLL(fileNameActiveTxt); }
                catch (System.Exception ex)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Lỗi khi khởi tạo Loader: " + ex.Message);
                    return;
                }
            }

            // Still null here when the retry returned null without throwing, so the user is asked
            // to check for a newer version.
            if (_app != null)
            {
                _app.ShowFormSN();
            }
            else 
                { Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(
                    "Vui lòng kiểm tra cập nhật phiên bản mới");}
        }
    }
}
