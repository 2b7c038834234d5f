/*
 * Handles a key-assignment notification by looking up the software function bound to the
 * notification's device and button. For the three shortcut types, it launches the stored target
 * through the operating system shell.
 */
using MediatR;
using Altevex.SharedCore.Abstractions;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.KeyAssignment
{
    public class KeyAssignmentCallbackNotificationHandler : INotificationHandler<KeyAssignmentCallbackNotification>
    {
        private ISoftwareFunctionsProvider _softwareFunctionsProvider;

        public KeyAssignmentCallbackNotificationHandler(ISoftwareFunctionsProvider softwareFunctionsProvider)
        {
            _softwareFunctionsProvider = softwareFunctionsProvider;
        }

        public async Task Handle(KeyAssignmentCallbackNotification notification, CancellationToken cancellationToken)
        {
            var res = await _softwareFunctionsProvider.GetSoftwareFunction(notification.Pid, notification.ButtonNr);
            // If no function is bound, nothing happens.
            if (res != null)
            {
                if (res.SoftwareFunctionType == SoftwareFunctionType.ShortcutCmdLine
                    || res.SoftwareFunctionType == SoftwareFunctionType.ShortcutDesktopLink
                    || res.SoftwareFunctionType == SoftwareFunctionType.ShortcutStartMenuLink)
                {
                    // Any exception from starting the process is caught and discarded, so the
                    // handler completes normally.
                    try
                    {
                        // AdditionalInfo is passed as the file name; shell execution lets it name
                        // a link or document as well as an executable.
                        var psi = new ProcessStartInfo(res.AdditionalInfo);
                        psi.UseShellExecute = true;
                        Process.Start(psi);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
