/*
 * Loads a versioned plugin assembly when AutoCAD initializes the extension, choosing the DLL name
 * from a text map beside this assembly by the running AutoCAD version. It creates the plugin's
 * first concrete IBrireNoApp type and keeps it and the chosen DLL name in static fields. The "hkn"
 * command repeats the lookup and opens the plugin's form only if the name still matches the loaded
 * one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using BrireNo.Contracts;

namespace IxtaZa
{
public class Loader : IExtensionApplication
{
    /// <summary>
    /// Set by LoadApp, so CmdHK can detect when the map now names a different DLL.
    /// </summary>
    static string dll_loaded = null;
    static IBrireNoApp _app;
    public void Initialize()
    {
		LoadApp();
	}

    public void Terminate()
    {
    }

    [CommandMethod("hkn")]
    public void CmdHK()
    {
        if (_app == null)
        {
            LoadApp();
            // Retries the load in case startup failed; stays silent if still nothing was created.
            if (_app == null) return;
        }

        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        string acadVer = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString();
        string appdll = GetFileNameDLL(acadVer, dir);
        if (appdll == null) return;
        // An assembly already loaded into the process cannot be swapped, so a changed mapping only
        // triggers a restart prompt.
        if(appdll != dll_loaded)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Đã update xong vui lòng khởi động lại Autocad");
            return;
        }
        //gọi vào 
        _app.ShowFormSN();
    }

    private void LoadApp()
    {
        try
        {
			var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			var acadVer = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString();
			var appDll = GetFileNameDLL(acadVer, dir);
            if (appDll==null)
            {
                return;
            }
            // Set before the file existence check, so the name is kept even if loading stops
            // below.
            dll_loaded = appDll;
			var path = Path.Combine(dir, appDll);

			if (!File.Exists(path)) return;
            var asm = Assembly.LoadFrom(path);

			foreach (var t in asm.GetTypes())
			{
				// The first matching type wins and needs a public parameterless constructor.
				if (typeof(IBrireNoApp).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
				{
				     _app = (IBrireNoApp)Activator.CreateInstance(t);
					return;
				}
			}
		}
		catch (ReflectionTypeLoadException rtle)
		{
			// in toàn bộ loader exceptions (rất quan trọng)
			string msg = rtle.ToString();
			foreach (var le in rtle.LoaderExceptions)
			{
				msg += "\n\n----------------\n" + le.ToString();
			}
			Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(msg);
		}
		catch (System.Exception ex)
		{
			Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.ToString());
		}
	}
    private string GetFileNameDLL(string version, string dir)
    {
		var versionPath = Path.Combine(dir, "activeSYVENIX.txt");
		if (!File.Exists(versionPath))
			return null;

        // Thay double.TryParse theo MINOR
		if (!double.TryParse(string.Join(".", version.Split('.').Take(2)), out var current))
			return null;

		var lines = File.ReadAllLines(versionPath);

		double bestKey = double.MinValue;
		string bestFile = null;

		// Picks the highest key not above the major.minor version; e.g. AutoCAD 24.2 with keys
		// 24.0 and 24.3 selects 24.0's file, and on equal keys the earlier line is kept.
		foreach (var raw in lines)
		{
			if (string.IsNullOrWhiteSpace(raw)) continue;

			var line = raw.Trim();
			if (line.StartsWith("#")) continue;

			var parts = line.Split('=');
			if (parts.Length != 2) continue;

			if (!double.TryParse(parts[0].Trim(), out var key))
				continue;

			// BẮT BUỘC: key <= current
			if (key <= current && key > bestKey)
			{
				bestKey = key;
				bestFile = parts[1].Trim();
			}
		}

		return bestFile;
	}
}
}
