// Stand-in for the game server's AMF services (analysis/server.txt 2.3): the 17 calls, answered from ServerState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Amf;

namespace BubblesServer
{
    /// <summary>A call the server refuses; sent back as an onStatus body.</summary>
    sealed class ServiceFault : Exception
    {
        public readonly string Code;
        public ServiceFault(string code, string message) : base(message) { Code = code; }
    }

    sealed class GameService
    {
        // the client hashes md5(id + SALT) (CheckUserRemote.cs:9), but after fbMerge md5(id + MERGE_SALT) (MergeUserRemote.cs:149)
        public const string Salt = "PASSWORD_SALT_PLACEHOLDER", MergeSalt = "YOUR_PASSWORD_SALT";
        const string Vo = "com.torlatec.bubbleTree.model.vo.";
        const int MaxLifeSlots = 8; // BubbleConsts.MAX_LIVES_SLOTS
        readonly ServerState _s;

        public GameService(ServerState state) { _s = state; }

        GameData D { get { return _s.Data; } }
        int LifeTime { get { return D.ConfigInt("free_life_time"); } }
        /// <summary>Cash for one friend slot of social value, floor(friend_value/cash_value).</summary>
        int SlotPrice { get { return D.ConfigInt("friend_value") / D.ConfigInt("cash_value"); } }

        public static string Md5(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        /// <summary>Runs "Service.method" for the user named by the "data" header.</summary>
        public object Call(string target, IList<object> args, object credentials)
        {
            switch (target)
            {
                case "MobileService.createUser": return CreateUser(args, credentials);
                case "MobileService.createFbUser": return CreateFbUser(args);
            }
            User u = Authenticate(credentials);
            double now = _s.Now;
            switch (target)
            {
                case "UserService.fbMerge": return FbMerge(u, args);
                case "InitService.initGame": return InitGame(u, args, now);
                case "InitService.setup": return Setup(u, now);
                case "LivesService.getLives": return LivesOf(u, now, false);
                case "LivesService.removeLife":
                    if (u.FreeLives(now) <= 0) u.SetLives(Math.Max(0, u.Lives(now, LifeTime) - 1), now);
                    return Obj(null, "lives", LivesOf(u, now, true), "timestamp", now);
                case "UserService.saveUserData": return SaveUserData(u, args);
                case "UserService.saveUserCurrency":
                    // the third value (lives) is ignored: MapSetup.cs:345 sends the chest index there
                    u.Coins = Math.Max(0, u.Coins + Int(args, 0));
                    u.Cash = Math.Max(0, u.Cash + Int(args, 1));
                    return true;
                case "StoreService.addItems": return ChangeItems(u, AssocArg(args, 0), false);
                case "StoreService.removeItems": return ChangeItems(u, AssocArg(args, 0), true);
                case "StoreService.purchaseItems": return PurchaseItems(u, args);
                case "StoreService.purchaseArea": return PurchaseArea(u, Int(args, 0));
                case "StoreService.claimArea": return ClaimArea(u, Int(args, 0));
                case "StoreService.purchaseValue":
                    if (u.Cash < SlotPrice) return false;
                    u.Cash -= SlotPrice;
                    u.Value += D.ConfigInt("friend_value");
                    return true;
                case "GiftsService.acceptGift": return AcceptGift(u, Arg(args, 0) as string, now);
                case "MobileService.verifyAndroidReceipt": return Obj(null, "status", VerifyReceipt(u, Arg(args, 0), now));
            }
            throw new ServiceFault("Server.ResourceNotFound", "No such call: " + target);
        }

        User Authenticate(object credentials)
        {
            string id = Resolver.Resolve(credentials, "fbId") as string;
            string pass = Resolver.Resolve(credentials, "password") as string;
            User u;
            if (id == null || !_s.Users.TryGetValue(id, out u))
                throw new ServiceFault("Client.Authentication", "Unknown user '" + id + "'");
            if (pass != Md5(id + Salt) && pass != Md5(id + MergeSalt))
                throw new ServiceFault("Client.Authentication", "Wrong password for user '" + id + "'");
            return u;
        }

        // (1) the same device code gets its account back
        object CreateUser(IList<object> args, object credentials)
        {
            string code = Resolver.Resolve(Arg(args, 0), "alfanumericCode") as string ?? Resolver.Resolve(credentials, "fbId") as string;
            if (string.IsNullOrEmpty(code)) throw new ServiceFault("Client.Argument", "createUser needs alfanumericCode");
            User u = _s.FindByDevice(code);
            if (u == null) { u = _s.AddUser(null); u.DeviceCode = code; }
            return Obj(null, "userId", u.Id);
        }

        // (2) the user id is the Facebook id
        object CreateFbUser(IList<object> args)
        {
            object a = Arg(args, 0);
            string fb = Resolver.Resolve(a, "facebookId") as string;
            if (string.IsNullOrEmpty(fb)) throw new ServiceFault("Client.Argument", "createFbUser needs facebookId");
            User u;
            if (!_s.Users.TryGetValue(fb, out u)) u = _s.AddUser(fb);
            SetFacebook(u, fb, a);
            return Obj(null, "userId", fb);
        }

        // (3) the mobile account becomes reachable by the Facebook id; a Facebook account that exists already keeps its own progress
        object FbMerge(User u, IList<object> args)
        {
            object a = Arg(args, 0);
            string fb = Resolver.Resolve(a, "userFbId") as string;
            if (string.IsNullOrEmpty(fb)) throw new ServiceFault("Client.Argument", "fbMerge needs userFbId");
            User target;
            if (!_s.Users.TryGetValue(fb, out target)) _s.Users[fb] = target = u;
            SetFacebook(target, fb, a);
            return Obj(null, "redirect", 1, "userId", fb);
        }

        static void SetFacebook(User u, string fb, object a)
        {
            u.FacebookId = fb;
            u.Name = Resolver.Resolve(a, "name") as string ?? u.Name;
            string friends = Resolver.Resolve(a, "friends") as string;
            if (friends != null) u.FriendIds = friends.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        // (4)
        object InitGame(User u, IList<object> args, double now)
        {
            Dictionary<string, string> texts;
            if (!D.Locale.TryGetValue(Arg(args, 1) as string ?? "en", out texts)) texts = D.Locale["en"];
            var locale = new Amf3Array();
            foreach (var kv in texts) locale.AssociativeArray[kv.Key] = kv.Value;
            var config = new Amf3Array();
            foreach (var kv in D.Config) config.AssociativeArray[kv.Key] = GameData.ConfigValue(kv.Value);
            var friends = u.FriendIds.Select(id => _s.Users.TryGetValue(id, out User f) ? f : null)
                .Where(f => f != null && f != u).Distinct().Select(f => Obj("FriendVO", "userId", f.FacebookId ?? f.Id,
                    "username", f.Name, "photoPath", f.Photo, "overallScore", f.Scores.Values.Sum(), "highScores", HighScores(f),
                    "maxLevel", MaxLevel(f), "isFriend", true));
            int maxLevel = MaxLevel(u);
            return Obj(null,
                "timestamp", now,
                "lives", LivesOf(u, now, true),
                "config", config,
                "locale", locale,
                "levels", Dense(D.Levels.Select(l => Obj("LevelVO", "id", l.Id, "areaId", l.AreaId, "bubblesNum", l.BubblesNum,
                    "layout", string.Join(",", l.Layout), "stars", Dense(l.Stars.Cast<object>())))),
                "areas", Dense(D.Areas.Select((a, i) => Obj("AreaVO", "coinPrize", a.CoinPrize, "cashPrize", a.CashPrize,
                    "value", a.Value, "owned", u.OwnedAreas.Contains(i + 1)))),
                "items", Dense(D.Items.Select((it, i) => Obj("ItemVO", "id", i + 1, "name", it.Name, "description", it.Description ?? "",
                    "price", it.Price, "level", it.Level, "quantity", u.Item(it.Name)))),
                "gifts", Dense(D.Gifts.Select(g => Obj("GiftVO", "timestamp", u.GiftTimes.TryGetValue(g.Label, out double t) ? t : 0.0,
                    "quantity", g.Quantity, "label", g.Label))),
                "friends", Dense(friends),
                "userData", Obj("UserVO", "userId", u.FacebookId ?? u.Id, "username", u.Name, "photoPath", u.Photo,
                    "currentLevel", maxLevel, "maxLevel", maxLevel, "overallScore", u.Scores.Values.Sum(),
                    "coins", u.Coins, "cash", u.Cash, "highScores", HighScores(u), "value", u.Value));
        }

        /// <summary>The highest level won, plus one when the next level is open to this user (same area or an owned one):
        /// the client opens maxLevel+1 itself only when maxLevel has stars (MapSetup.cs:83-95).</summary>
        int MaxLevel(User u)
        {
            int won = u.HighestWon, n = D.Levels.Count;
            if (won == 0) return 1;
            if (won >= n) return n;
            var next = D.Levels[won];
            return next.AreaId == D.Levels[won - 1].AreaId || u.OwnedAreas.Contains(next.AreaId) ? won + 1 : won;
        }

        /// <summary>"score-stars" for levels 1..highest won, in order (UserModel.InitUser indexes them by position).</summary>
        static string HighScores(User u)
        {
            return string.Join(",", Enumerable.Range(1, u.HighestWon).Select(l => u.Scores.TryGetValue(l, out int s) ? s + "-" + u.Stars[l] : "0-0"));
        }

        // (5) consecutive login days, 0 when already counted today (ReInitGame calls setup again)
        object Setup(User u, double now)
        {
            long day = (long)Math.Floor(now / 86400);
            int days = 0;
            if (u.LastLoginDay != day)
            {
                u.Streak = u.LastLoginDay == day - 1 ? u.Streak + 1 : 1;
                u.LastLoginDay = day;
                days = Math.Min(u.Streak, 5);
            }
            return Obj(null, "consecutiveDays", days);
        }

        // (6)(7) top level for getLives, an associative array inside removeLife/initGame
        object LivesOf(User u, double now, bool assoc)
        {
            object[] kv = { "lives", u.Lives(now, LifeTime), "lifeSlots", u.LifeSlots, "freeLives", u.FreeLives(now) };
            return assoc ? Assoc(kv) : Obj(null, kv);
        }

        // (8) best score and stars per level; goldWon pays for stars above the previous best
        object SaveUserData(User u, IList<object> args)
        {
            int level = Int(args, 0), score = Int(args, 1), stars = Math.Clamp(Int(args, 2), 0, 3);
            bool completed = !(Arg(args, 3) is bool b) || b;
            if (level < 1 || level > D.Levels.Count) throw new ServiceFault("Client.Argument", "No level " + level);
            u.Coins = Math.Max(0, u.Coins - (args.Count > 4 ? Int(args, 4) : 0));
            u.Cash = Math.Max(0, u.Cash - (args.Count > 5 ? Int(args, 5) : 0));
            if (!completed) return Obj(null, "outcome", null, "goldWon", 0);
            bool first = !u.Scores.ContainsKey(level);
            int oldStars = first ? 0 : u.Stars[level];
            u.Scores[level] = first ? score : Math.Max(u.Scores[level], score);
            u.Stars[level] = Math.Max(oldStars, stars);
            int gold = Math.Max(0, stars - oldStars) * D.GoldPerStar;
            u.Coins += gold;
            bool lastOfArea = level == D.Levels.Count || D.Levels[level].AreaId != D.Levels[level - 1].AreaId;
            return Obj(null, "outcome", first ? (lastOfArea ? "areaComplete" : "levelComplete") : null, "goldWon", gold);
        }

        // (10)(12) {name: count}; removal clamps at 0
        object ChangeItems(User u, Dictionary<string, object> items, bool remove)
        {
            if (!remove && items.Keys.Any(n => D.FindItem(n) == null)) return false;
            foreach (var kv in items)
                if (D.FindItem(kv.Key) != null) u.Items[kv.Key] = Math.Max(0, u.Item(kv.Key) + ToInt(kv.Value));
            return true;
        }

        // (11) {name: quantity to add}: with a second argument (PreLevelPowerupsRemote) paid in coins, else in cash;
        // each entry costs its item price once; all or nothing
        object PurchaseItems(User u, IList<object> args)
        {
            var items = AssocArg(args, 0);
            bool inCoins = args.Count > 1;
            if (items.Keys.Any(n => D.FindItem(n) == null)) return false;
            int price = items.Keys.Sum(n => D.FindItem(n).Price);
            if ((inCoins ? u.Coins : u.Cash) < price) return false;
            if (inCoins) u.Coins -= price; else u.Cash -= price;
            foreach (var kv in items) u.Items[kv.Key] = u.Item(kv.Key) + ToInt(kv.Value);
            return true;
        }

        // (13) buys the missing social value, ceil(missing/friend_value) slots at SlotPrice cash;
        // claimArea then opens the area
        object PurchaseArea(User u, int areaId)
        {
            if (areaId < 1 || areaId > D.Areas.Count) return false;
            if (u.OwnedAreas.Contains(areaId)) return true;
            int fv = D.ConfigInt("friend_value"), slots = Math.Max(0, (D.Areas[areaId - 1].Value - u.Value + fv - 1) / fv);
            int price = slots * SlotPrice;
            if (u.Cash < price) return false;
            u.Cash -= price;
            u.Value += slots * fv;
            return true;
        }

        // (14) idempotent; the area prizes are paid on the first claim
        object ClaimArea(User u, int areaId)
        {
            if (areaId < 1 || areaId > D.Areas.Count) return false;
            if (u.OwnedAreas.Add(areaId))
            {
                u.Coins += D.Areas[areaId - 1].CoinPrize;
                u.Cash += D.Areas[areaId - 1].CashPrize;
            }
            return true;
        }

        // (16) +1 life or +1 item, the gift's cooldown timestamp, and the pending app request is used up
        object AcceptGift(User u, string label, double now)
        {
            if (label == null || D.Gifts.All(g => g.Label != label)) return false;
            if (label == "life") u.SetLives(u.Lives(now, LifeTime) + 1, now);
            else u.Items[label] = u.Item(label) + 1;
            u.GiftTimes[label] = now;
            int i = _s.AppRequests.FindIndex(r => r.GiftName == label && (r.TargetUid == u.FacebookId || r.TargetUid == u.Id));
            if (i >= 0) _s.AppRequests.RemoveAt(i);
            return true;
        }

        // (17) 1 = credited (or credited before, for the same purchaseToken/orderId), 0 = rejected
        int VerifyReceipt(User u, object arg, double now)
        {
            JsonElement r;
            try { r = JsonDocument.Parse(Resolver.Resolve(arg, "receiptData") as string ?? "").RootElement; }
            catch (JsonException) { return 0; }
            string product = Prop(r, "productId"), key = Prop(r, "purchaseToken") ?? Prop(r, "orderId");
            JsonElement state;
            if (product == null || key == null || (r.TryGetProperty("purchaseState", out state) && state.ToString() != "0")) return 0;
            if (u.Purchases.Contains(key)) return 1;
            string last = product.Substring(product.LastIndexOf('.') + 1);
            if (last.Length < 2 || !char.IsDigit(last[^1])) return 0;
            string type = last.Substring(0, last.Length - 1);
            int offer = last[^1] - '0';
            if (type == "coins" || type == "cash")
            {
                int value = D.PackageValue(type, offer);
                if (value < 0) return 0;
                if (type == "coins") u.Coins += value; else u.Cash += value;
            }
            else if (type == "life" && offer <= 3)
            {
                double lives = u.Lives(now, LifeTime);
                if (offer <= 1) u.UnlimitedUntil = Math.Max(u.UnlimitedUntil, now) + (offer == 0 ? 7 : 1) * 86400;
                else if (offer == 2 && u.LifeSlots < MaxLifeSlots) { u.LifeSlots++; u.SetLives(lives + 1, now); }
                else if (offer == 3) u.SetLives(u.LifeSlots, now);
            }
            else return 0;
            u.Purchases.Add(key);
            return 1;
        }

        static string Prop(JsonElement e, string name)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String && v.GetString().Length > 0 ? v.GetString() : null;
        }

        // ---- argument and reply helpers
        static object Arg(IList<object> args, int i)
        {
            object v = i < args.Count ? args[i] : null;
            while (v is Amf3Wrapper w) v = w.Content;
            return v;
        }

        static int ToInt(object v)
        {
            while (v is Amf3Wrapper w) v = w.Content;
            if (v is int i) return i;
            if (v is double d) return (int)d;
            throw new ServiceFault("Client.Argument", "Expected a number, got " + (v ?? "null"));
        }

        static int Int(IList<object> args, int i) { return ToInt(Arg(args, i)); }

        static Dictionary<string, object> AssocArg(IList<object> args, int i)
        {
            if (Arg(args, i) is Amf3Array a) return a.AssociativeArray;
            if (Arg(args, i) is Amf3Object o) return o.Properties;
            throw new ServiceFault("Client.Argument", "Expected an associative array as argument " + (i + 1));
        }

        static Amf3Object Obj(string alias, params object[] kv)
        {
            var o = new Amf3Object(alias == null ? "" : Vo + alias);
            for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1];
            return o;
        }

        static Amf3Array Assoc(params object[] kv)
        {
            var a = new Amf3Array();
            for (int i = 0; i < kv.Length; i += 2) a.AssociativeArray[(string)kv[i]] = kv[i + 1];
            return a;
        }

        static Amf3Array Dense(IEnumerable<object> items)
        {
            var a = new Amf3Array();
            a.DenseArray.AddRange(items);
            return a;
        }
    }
}
