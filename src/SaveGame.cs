/*
 * Saves the player's progress and graphics choice to one binary file in a storage container, and
 * loads it back, but only while the storage state is Storing. Save writes the shared Complete and
 * Secrets arrays and ContentStore.NewGfx. Load refills them in place from that file and then
 * rebuilds the messages.
 */
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace Timeslip
{
    /// <summary>
    /// Completed levels (by level number), found secrets and the graphics choice, kept on the
    /// storage device chosen at sign-in. Nothing is read or written unless storing.
    /// </summary>
    static class SaveGame
    {
        const string containername = "Timeslip";
        const string filename = "savegame.dat";

        public static bool[] Complete = new bool[24];
        public static bool[] Secrets = new bool[3];

        public static void Save()
        {
            if (Global.storagestate != StorageState.Storing) return;
            using (StorageContainer container = OpenContainer())
            using (BinaryWriter writer = new BinaryWriter(container.CreateFile(filename)))
            {
                // The file holds the 24 Complete flags, then the 3 Secrets flags, then the
                // graphics flag, one byte each. Load reads them in this same order, so changing
                // either array's length makes older files read wrongly.
                foreach (bool complete in Complete) writer.Write(complete);
                foreach (bool secret in Secrets) writer.Write(secret);
                writer.Write(ContentStore.NewGfx);
            }
        }

        public static void Load()
        {
            if (Global.storagestate != StorageState.Storing) return;
            using (StorageContainer container = OpenContainer())
            {
                // With no file, the flags keep their current values and Message.CreateMessages is
                // skipped as well.
                if (!container.FileExists(filename)) return;
                using (BinaryReader reader = new BinaryReader(container.OpenFile(filename, FileMode.Open)))
                {
                    for (int i = 0; i < Complete.Length; i++) Complete[i] = reader.ReadBoolean();
                    for (int i = 0; i < Secrets.Length; i++) Secrets[i] = reader.ReadBoolean();
                    ContentStore.NewGfx = reader.ReadBoolean();
                }
            }
            Message.CreateMessages();
        }

        static StorageContainer OpenContainer()
        {
            // End is called straight away on Begin's result, so the container is open by the time
            // this returns.
            return Global.device.EndOpenContainer(Global.device.BeginOpenContainer(containername, null, null));
        }
    }
}
