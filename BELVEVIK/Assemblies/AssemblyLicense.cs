/*
 * Checks whether a license file stored next to the UIM.Utils assembly is valid, and publishes the
 * result through static members of AssemblyGlobals. Building an AssemblyLicense loads that
 * assembly and then calls its generic RecoverFile method through reflection, typed to
 * LicenseModel. A failed check never throws to the caller: IsValid stays false and Message holds
 * text meant for the user.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UIM.Models;

namespace BrariLor.Assemblies
{
    public static class AssemblyGlobals
    {
        public static string Name { get; set; } = "BELVEVIK2";
        public static string Version { get; set; } = "BELVEVIK 2.0.3.1";
        /// <summary>
        /// Setting up this property builds an AssemblyLicense, so the license check runs as part of
        /// AssemblyGlobals' static initialization.
        /// </summary>
        public static AssemblyLicense License { get; set; } = new AssemblyLicense();
        public static string Message { get; set; }
        public static bool IsValid { get; set; }
    }

    public class AssemblyLicense
    {
        public string FileName { get; set; } = "2d79aef1-6447-4fa6-9931-908afb08b0e6";
        public Assembly Assembly { get; set; }

        /// <summary>
        /// LoadAssembly must run first, because Initialization reads Assembly both to look up the
        /// type and to find the folder.
        /// </summary>
        public AssemblyLicense()
        {
            LoadAssembly();
            Initialization();
        }

        public void LoadAssembly()
        {
            Assembly = Assembly.Load("UIM.Utils.dll");
        }

        public void Initialization()
        {
            // IsValid is cleared up front so that every failure path, including a thrown
            // exception, leaves it false.
            AssemblyGlobals.IsValid = false;
            try
            {
                var mType = Assembly.GetType("UIM.Utils.Misc");
                var mMethod = mType
                    .GetMethod("RecoverFile", BindingFlags.Static | BindingFlags.Public)
                    .MakeGenericMethod(new Type[] { typeof(LicenseModel) });

                // The last path segment, which is the DLL's own file name, is replaced with
                // FileName. The license file is therefore looked up in the same folder as the
                // assembly.
                var fileDirectory = Assembly.Location.Split('\\');
                fileDirectory[fileDirectory.Length - 1] = FileName;
                var path = string.Join("\\", fileDirectory);

                // Because the cast uses as, a result that is not a LicenseModel leaves obj null.
                // Reading Valid then throws, and the general catch handles it.
                var obj = mMethod.Invoke(null, new object[] { path }) as LicenseModel;

                if (obj.Valid)
                {
                    AssemblyGlobals.IsValid = true;
                    AssemblyGlobals.Message = "License found successfully";
                    return;
                }

                AssemblyGlobals.Message = "License is expired";
            }
            catch (IOException)
            {
                // The IOException catch has to come before the Exception catch, because the
                // compiler rejects the reverse order.
                AssemblyGlobals.Message = NotFound();
            }
            catch (Exception)
            {
                AssemblyGlobals.Message = Issue();
            }
        }

        private string NotFound()
        {
            return
                "LICENSE NOT FOUND.\n\nPlease:\na. Check your connection\nb. Go to Rhino\nc. Use the command 'BELVEVIKLauncher'\nd. Click on Register if you have not done it yet\ne. Restart Rhino";
        }

        private string Issue()
        {
            return
                "SOMETHING IS WRONG WITH YOUR LICENSE.\n\nPlease:\na. Check your connection\nb. Go to Rhino\nc. Use the command 'BELVEVIKLauncher'\nd. Click on Register if you have not done it yet\ne. Restart Rhino\n\nIf does not work visit: https://www.nortenex.example\nOr email support: support@nortenex.example";
        }
    }
}
