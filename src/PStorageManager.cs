/*
 * Opens the platform guide's storage device selector for a chosen player and keeps the device it
 * returns, raising DeviceSelected when one is picked. The two event argument classes carry a
 * selector response and a prompt flag.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace PuzzleGame
{
    /// <summary>
    /// Asks the player for a storage device through the Guide's selector and holds the one chosen.
    /// </summary>
    public class StorageDeviceManager : GameComponent
    {
        public event EventHandler DeviceSelected;

        public StorageDevice Device { get; private set; }

        public PlayerIndex PlayerToPrompt { get; set; }

        public StorageDeviceManager(Game game) : base(game) { }

        public void PromptForDevice()
        {
            // The selector runs asynchronously, and deviceChosen is the callback that completes
            // it.
            Guide.BeginShowStorageDeviceSelector(PlayerToPrompt, deviceChosen, null);
        }

        private void deviceChosen(IAsyncResult result)
        {
            // Device is overwritten on every completion, so a selection that returns no device
            // clears the previous one and raises no event.
            Device = Guide.EndShowStorageDeviceSelector(result);
            if (Device != null && DeviceSelected != null)
                DeviceSelected(this, new EventArgs());
        }
    }

    public class StorageDeviceEventArgs : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse { get; set; }
    }

    public class StorageDevicePromptEventArgs : EventArgs
    {
        public bool PromptForDevice { get; set; }
    }
}
