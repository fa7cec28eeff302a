// Stand-in for the PlayFab service: the title's players kept in a JSON file that every game process on the machine shares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace PlayFab
{
    /// <summary>
    /// The title's data: players by custom id, their display names, user data, "GC" balances and the rewards
    /// the cloud scripts granted. Each call reads, changes and writes the file under an exclusive lock.
    /// </summary>
    public static class PlayFabService
    {
        /// <summary>
        /// Unlike the PlayFab service, which keeps title data on its own servers, this stub keeps
        /// every player in one local JSON file. Transact reads the whole file, lets the work change
        /// it, then rewrites it, holding a lock in the process and an unshared file handle. That
        /// handle is retried every 10 ms up to 500 times, so other game processes on the machine
        /// wait their turn.
        /// </summary>
        public const string Currency = "GC";

        private static readonly object _gate = new object();
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>The data file: env PLAYFAB_STORE, else playfab-standin.json in the temp folder.</summary>
        public static string StorePath
        {
            get
            {
                string fromEnv = Environment.GetEnvironmentVariable("PLAYFAB_STORE");
                return string.IsNullOrEmpty(fromEnv) ? Path.Combine(Path.GetTempPath(), "playfab-standin.json") : fromEnv;
            }
        }

        public static int StartingCredits
        {
            get { return EnvInt("PLAYFAB_STARTING_CREDITS", 1000); }
        }

        public static int RewardCredits
        {
            get { return EnvInt("PLAYFAB_REWARD_CREDITS", 100); }
        }

        private static int EnvInt(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }

        internal static T Transact<T>(Func<Store, T> work)
        {
            lock (_gate)
            {
                string path = StorePath;
                string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                Directory.CreateDirectory(folder);
                using (FileStream file = OpenLocked(path))
                {
                    Store store = null;
                    if (file.Length > 0)
                    {
                        byte[] bytes = new byte[file.Length];
                        file.ReadExactly(bytes, 0, bytes.Length);
                        store = JsonSerializer.Deserialize<Store>(bytes, _json);
                    }
                    store = store ?? new Store();
                    T result = work(store);
                    byte[] output = JsonSerializer.SerializeToUtf8Bytes(store, _json);
                    file.Position = 0;
                    file.SetLength(0);
                    file.Write(output, 0, output.Length);
                    return result;
                }
            }
        }

        private static FileStream OpenLocked(string path)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 500)
                {
                    Thread.Sleep(10);
                }
            }
        }
    }

    internal class Store
    {
        public Dictionary<string, StoredPlayer> Players = new Dictionary<string, StoredPlayer>();

        public StoredPlayer Find(string customId)
        {
            StoredPlayer player;
            if (customId == null || !Players.TryGetValue(customId, out player))
            {
                throw new ServiceError("User not found");
            }
            return player;
        }
    }

    internal class StoredPlayer
    {
        public string PlayFabId;
        public string DisplayName;
        public uint DataVersion;
        public Dictionary<string, StoredValue> Data = new Dictionary<string, StoredValue>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<string> RewardsGranted = new List<string>();
    }

    internal class StoredValue
    {
        public string Value;
        public string Permission;
    }

    internal class ServiceError : Exception
    {
        public ServiceError(string message) : base(message)
        {
        }
    }
}
