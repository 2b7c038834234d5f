/*
 * Carries a device pid, a button number and a function number as a MediatR notification, so any
 * registered handlers can react when it is published.
 */
using MediatR;

namespace Altevex.BackgroundProcess.KeyAssignment
{
    public class KeyAssignmentCallbackNotification : INotification
    {
        public KeyAssignmentCallbackNotification(int pid, int buttonNr, int functionNr)
        {
            Pid = pid;
            ButtonNr = buttonNr;
            FunctionNr = functionNr;
        }

        public int Pid { get; }

        public int ButtonNr { get; }

        public int FunctionNr { get; }
    }
}
