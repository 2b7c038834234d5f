namespace Altevex.SharedCore.Entities
{
    /// <summary>
    /// One resource read for a known device, together with the folders its files live in: the
    /// device images and the platform library of the version the resource asks for.
    /// </summary>
    /// <typeparam name="T">Type of the resource read</typeparam>
    public class GenericResourceResultContainer<T>
    {
        public GenericResourceResultContainer(T resource, string pathToDeviceImagesRoot, string pathToPlatformDllRoot)
        {
            Resource = resource;
            PathToDeviceImagesRoot = pathToDeviceImagesRoot;
            PathToPlatformDllRoot = pathToPlatformDllRoot;
        }

        public T Resource { get; }

        public string PathToDeviceImagesRoot { get; }

        public string PathToPlatformDllRoot { get; }
    }
}
