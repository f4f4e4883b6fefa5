// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the
// gamer services component, the store (Guide), sign-in (Gamer) and the storage device selector.
// It has only the members that the game calls.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>
        /// The store's answer. Nothing is bought here, so it answers trial; only a test's own call
        /// may change it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// The store: no purchase can happen here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>
        /// Chooses this machine's one device at once: a folder under the user's data folder, made
        /// if it isn't there yet.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string root = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "StorageDevice");
            Directory.CreateDirectory(root);
            SelectorResult result = new SelectorResult(new StorageDevice(root), state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((SelectorResult)result).Device;
        }

        private class SelectorResult : IAsyncResult
        {
            public SelectorResult(StorageDevice device, object state)
            {
                Device = device;
                AsyncState = state;
            }

            public StorageDevice Device { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    /// <summary>
    /// Sign-in: nobody is signed in here.
    /// </summary>
    public class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; private set; }
    }

    public class SignedInGamerCollection
    {
        public Gamer this[PlayerIndex index] { get { return null; } }
    }
}
