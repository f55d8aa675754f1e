/*
 * Run through INorraliaApp, it checks the stored token with the server's version check and opens
 * Form1 as a modal dialog unless a newer version is reported. A missing reply signs the user out
 * before showing Form1. A refused check shows the server message first, and any exception shows
 * its full text.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using IxtaZa.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;



namespace IxtaZa
{
    public class ShowForm : MarshalByRefObject, INorraliaApp
    {


        public void Run()
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("GRIDMODE", 0); // Hiện không có việc này cmd sẽ không tiếp tục
                JObject result = api.POST_TOKEN("check-version", CL_Credential.Load("hkpl_refresh_token"));

                if (result == null)
                {
                    CL_TaiKhoan.DangXuat();
                    Form1 frm11 = new Form1();
                    frm11.ShowDialog();
                    return;
                }


                if ((bool)result["success"])
                {
                    // Both versions are compared as doubles, the local one parsed with the
                    // invariant culture so a dot separates the parts on any locale. For example,
                    // 2.5 against 2.6 prompts the update and skips Form1.
                    if (double.Parse(Version.phienBan, System.Globalization.CultureInfo.InvariantCulture) < (double)result["version"])
                    {
                        MessageBox.Show(
                            "Có phiên bản mới V" + ((double)result["version"]).ToString() +
                            ".\n\n Nội dung cập nhật xem tại tab About > Lịch sử cập nhật " +
                            "\n\n Vui lòng cập nhật.",
                            "Cập nhật phần mềm phân lớp IxtaZa",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning
                        );


                        Update.AutoUpdate();

                    }
                    else
                    {
                        Form1 form = new Form1();
                        form.ShowDialog();
                    }
                }
                else
                {
                    MessageBox.Show((string)result["msg"]);
                    Form1 frm11 = new Form1();
                    frm11.ShowDialog();
                    return;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("LỖI TRONG API:\n" + ex.ToString());
            }

        }

    }

}
