/*
 * JSON field names and values shared by metadata serialization, so that readers and writers use
 * the same strings.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.Models.Serialization
{
	public static class MetadataJsonFieldNames
	{
		public const string MouseButtonOutline = "buttonOutline";
		public const string MouseAlternativeButtonOutline = "alternativeButtonOutline";
		
		public const string NormalDeviceImageLayer = "name";
		public const string MainDisplayDataIdentifier = "Main";
		
		/// <summary>
		/// Resource link keys that point to the images, the external driver and the platform DLL.
		/// </summary>
		public const string ResourceLinkToImages = "images";
		public const string ResourceLinkToExternalDriver = "externalDriver";
		public const string ResourceLinkToPlatformDll = "deviceDll";
	}
}
