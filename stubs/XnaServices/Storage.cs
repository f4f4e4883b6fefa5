// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame lacks: a storage device
// is a folder on this machine's disk, and a container is a subfolder of it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string root;

        internal StorageDevice(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// False once the device's folder has been removed.
        /// </summary>
        public bool IsConnected { get { return Directory.Exists(root); } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
