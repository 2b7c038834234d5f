/*
 * Groups the available key assignments as one full set and as separate views for mouse, keyboard
 * and headset.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IKeyAssignmentCollection
	{
		IEnumerable<IKeyAssignment> All { get; }
		IEnumerable<IKeyAssignment> MouseKeyAssignments { get; }
		IEnumerable<IKeyAssignment> KeyboardKeyAssignments { get; }
		IEnumerable<IKeyAssignment> HeadsetKeyAssignments { get; }
	}
}
