// Stand-in for the game server's user store: what it keeps per user (server.txt 2.7), in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BubblesServer
{
    public sealed class User
    {
        public string Id;
        /// <summary>SystemInfo.deviceUniqueIdentifier for a mobile user (createUser), else null.</summary>
        public string DeviceCode;
        /// <summary>The Facebook id (createFbUser, fbMerge), else null.</summary>
        public string FacebookId;
        public string Name = "", Photo = "";
        public int Coins, Cash, Value;
        /// <summary>Best score and stars per level number (levels won at least once).</summary>
        public Dictionary<int, int> Scores = new Dictionary<int, int>(), Stars = new Dictionary<int, int>();
        public Dictionary<string, int> Items = new Dictionary<string, int>();
        /// <summary>Gift label -> server time (Unix seconds) of the last accept.</summary>
        public Dictionary<string, double> GiftTimes = new Dictionary<string, double>();
        /// <summary>Lives: StoredLives at LivesUpdated, refilling one per free_life_time up to LifeSlots.</summary>
        public double StoredLives, LivesUpdated, UnlimitedUntil;
        public int LifeSlots;
        public HashSet<int> OwnedAreas = new HashSet<int>();
        public int Streak;
        public long LastLoginDay = long.MinValue;
        /// <summary>purchaseToken (or orderId) of every receipt already credited.</summary>
        public HashSet<string> Purchases = new HashSet<string>();
        public List<string> FriendIds = new List<string>();

        public double Lives(double now, int secondsPerLife)
        {
            return Math.Min(LifeSlots, StoredLives + Math.Max(0, now - LivesUpdated) / secondsPerLife);
        }

        public double FreeLives(double now) { return Math.Max(0, UnlimitedUntil - now); }

        /// <summary>Sets the lives held now (the refill clock restarts from here).</summary>
        public void SetLives(double lives, double now) { StoredLives = Math.Max(0, lives); LivesUpdated = now; }

        public int Item(string name) { int q; return Items.TryGetValue(name, out q) ? q : 0; }

        /// <summary>The highest level won, 0 before the first win.</summary>
        public int HighestWon { get { return Scores.Count == 0 ? 0 : Scores.Keys.Max(); } }
    }

    public sealed class ServerState
    {
        public GameData Data { get; }
        /// <summary>Users by every id that reaches them: the user id, and the Facebook id after fbMerge.</summary>
        public Dictionary<string, User> Users { get; } = new Dictionary<string, User>();
        /// <summary>Gifts waiting on "Facebook" for their target (appreqi.php); acceptGift takes one off.</summary>
        public List<AppRequest> AppRequests { get; }
        /// <summary>Server time in Unix seconds; tests may replace it.</summary>
        public Func<double> Clock { get; set; } = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        int _nextMobileId = 1;

        public ServerState(GameData data)
        {
            Data = data;
            AppRequests = new List<AppRequest>(data.AppRequests ?? new List<AppRequest>());
        }

        public double Now { get { return Clock(); } }

        public User FindByDevice(string code)
        {
            return Users.Values.FirstOrDefault(u => u.DeviceCode != null && u.DeviceCode == code);
        }

        /// <summary>A new user with the starting values of the data file; id null = next mobile id.</summary>
        public User AddUser(string id)
        {
            while (id == null && Users.ContainsKey("m" + _nextMobileId)) _nextMobileId++;
            var u = new User { Id = id ?? "m" + _nextMobileId++ };
            var start = Data.NewUser;
            u.Coins = start.Coins;
            u.Cash = start.Cash;
            u.LifeSlots = start.LifeSlots;
            u.SetLives(start.Lives, Now);
            foreach (var item in Data.Items) u.Items[item.Name] = item.Quantity;
            for (int i = 0; i < Data.Areas.Count; i++)
                if (Data.Areas[i].Owned) u.OwnedAreas.Add(i + 1);
            Users[u.Id] = u;
            return u;
        }
    }
}
