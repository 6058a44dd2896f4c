// Test helper, a stand-in for WPF's PresentationCore under Mono: Mono has no PresentationCore,
// and WorkspaceViewModel.ButtonVisibility is of its type System.Windows.Visibility. This answers
// the load of "PresentationCore" with an assembly emitted at run time that holds only that enum
// (Visible 0, Hidden 1, Collapsed 2), so the real WorkspaceViewModel runs. Nothing else of WPF is
// replaced.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    internal static class PresentationCoreStandIn
    {
        private static Assembly standIn;

        public static void Install()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (new AssemblyName(args.Name).Name != "PresentationCore")
                {
                    return null;
                }

                if (standIn == null)
                {
                    var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                    var visibility = assembly.DefineDynamicModule("PresentationCore").DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int));
                    visibility.DefineLiteral("Visible", 0);
                    visibility.DefineLiteral("Hidden", 1);
                    visibility.DefineLiteral("Collapsed", 2);
                    visibility.CreateTypeInfo();
                    standIn = assembly;
                }

                return standIn;
            };
        }
    }
}
