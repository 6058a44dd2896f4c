using System;
using System.Windows.Input;
using System.Windows.Threading;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Shows the wait cursor until the dispatcher is idle again; nothing in the modules clears it.
    /// </summary>
    public class BusyState : IBusyState
    {
        private bool isBusy;

        public void SetBusy()
        {
            if (!isBusy)
            {
                isBusy = true;
                Mouse.OverrideCursor = Cursors.Wait;
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                    isBusy = false;
                }));
            }
        }
    }
}
