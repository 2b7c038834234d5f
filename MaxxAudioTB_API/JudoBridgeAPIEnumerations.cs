/*
 * Two enums name meter readings and head-tracker states; members number from zero.
 */
namespace MaxxAudioTB_API
{
	public enum APIMeterValueType
	{
		Meter_NX_TrackingStatus,
		Meter_NX_MainHeadPosition,
		Meter_BLE_ConnectionStatus
	}

	public enum NxTrackingState
	{
		eNxSearching,
		eNxTracking,
		eNxHeadTrackerNotRunning
	}
}
