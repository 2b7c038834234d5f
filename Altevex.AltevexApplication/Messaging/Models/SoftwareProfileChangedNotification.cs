/*
 * MediatR notification that names a device and a profile by Guid, both read-only after
 * construction.
 */
using System;
using MediatR;

namespace Altevex.AltevexApplication.Messaging.Models;

public class SoftwareProfileChangedNotification : INotification
{
    public SoftwareProfileChangedNotification(Guid deviceId, Guid profileId)
    {
        DeviceId = deviceId;
        ProfileId = profileId;
    }

    public Guid DeviceId { get; }
    public Guid ProfileId { get; }
}
