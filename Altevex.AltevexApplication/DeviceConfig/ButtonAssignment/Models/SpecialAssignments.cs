/*
 * Two separate NoAssignment instances, so not-assigned and not-available can be told apart by
 * reference.
 */
namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models
{
    public static class SpecialAssignments
    {
        public static readonly NoAssignment KeyNotAssigned = new NoAssignment();
        public static readonly NoAssignment KeyNotAvailable = new NoAssignment();
    }
}
