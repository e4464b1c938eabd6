// Stand-in for the game's back-end catalogue (config, levels, areas, items, gifts, locale): read from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace BubblesServer
{
    /// <summary>The data file. Levels and items are listed in the order the client indexes them
    /// (level i and item i are entry i-1 / i).</summary>
    public sealed class GameData
    {
        /// <summary>Starting values of a new user.</summary>
        public sealed class NewUserDef { public int Coins { get; set; } public int Cash { get; set; } public int Lives { get; set; } public int LifeSlots { get; set; } }
        public sealed class LevelDef { public int Id { get; set; } public int AreaId { get; set; } public int BubblesNum { get; set; } public List<string> Layout { get; set; } public List<int> Stars { get; set; } }
        public sealed class AreaDef { public int CoinPrize { get; set; } public int CashPrize { get; set; } public int Value { get; set; } public bool Owned { get; set; } }
        public sealed class ItemDef { public string Name { get; set; } public string Description { get; set; } public int Price { get; set; } public int Level { get; set; } public int Quantity { get; set; } }
        public sealed class GiftDef { public string Label { get; set; } public int Quantity { get; set; } }
        public sealed class FriendDef { public string Name { get; set; } public string Photo { get; set; } public string Id { get; set; } }

        public NewUserDef NewUser { get; set; }
        /// <summary>Coins paid by saveUserData for each star above the level's previous best.</summary>
        public int GoldPerStar { get; set; }
        /// <summary>The flat config table the client parses (AppConfigData, GameConfigData, StoreConfigData).</summary>
        public Dictionary<string, JsonElement> Config { get; set; }
        public List<LevelDef> Levels { get; set; }
        public List<AreaDef> Areas { get; set; }
        public List<ItemDef> Items { get; set; }
        public List<GiftDef> Gifts { get; set; }
        /// <summary>language -> key -> text; a language not listed gets "en".</summary>
        public Dictionary<string, Dictionary<string, string>> Locale { get; set; }
        /// <summary>Served by return_friends.php.</summary>
        public List<FriendDef> RandomFriends { get; set; }
        /// <summary>Facebook app requests (gifts) pending at start; served by appreqi.php.</summary>
        public List<AppRequest> AppRequests { get; set; }

        public static GameData Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(path), options);
            for (int i = 0; i < data.Levels.Count; i++)
                if (data.Levels[i].Id != i + 1) throw new InvalidDataException("level " + (i + 1) + " has id " + data.Levels[i].Id);
            return data;
        }

        /// <summary>A config value as the AMF writer should send it: int for integers, else string/double.</summary>
        public static object ConfigValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public int ConfigInt(string key) { return Config[key].GetInt32(); }

        /// <summary>"value-price,..." package list for coins/cash, preferring the _android variant as the client does.</summary>
        public int PackageValue(string kind, int offer)
        {
            JsonElement e;
            if (!Config.TryGetValue(kind + "_packages_android", out e)) e = Config[kind + "_packages"];
            string[] packages = e.GetString().Split(',');
            return offer >= 0 && offer < packages.Length ? int.Parse(packages[offer].Split('-')[0]) : -1;
        }

        public ItemDef FindItem(string name) { return Items.Find(i => i.Name == name); }
    }

    /// <summary>One Facebook app request (a gift) as appreqi.php lists it.</summary>
    public sealed class AppRequest
    {
        public string Id { get; set; }
        public string GiftName { get; set; }
        public int GiftQty { get; set; } = 1;
        public string TargetName { get; set; }
        public string TargetUid { get; set; }
        public string SenderName { get; set; }
        public string SenderUid { get; set; }
    }
}
