// The stand-in game server's asset-bundle server: the bundle list (List.txt) and the bundles it names, in the stand-in AssetBundle format (zip files).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    /// <summary>
    /// What a client fetches from its asset server: List.txt ("hash size path" lines, as the client's DLC lists) and each bundle
    /// it lists. No game art exists, so the bundles are the plainest that load: one manifest bundle per platform folder name
    /// (the client reads the one named like its platform) and a scene bundle per scene that the client loads from bundles,
    /// holding that scene as an empty .unity entry. The bundles are made once, with fixed entry times, so their hashes stay the
    /// same across server starts and a client keeps what it has already downloaded.
    /// </summary>
    public class AssetServer
    {
        static readonly string[] Platforms = { "x64", "Android", "iOS", "WebGL" };

        /// <summary>The scenes the client loads by name through its bundles: MainUI, the state scenes and the tutorial comics.</summary>
        static readonly string[] Scenes =
        {
            "MainUI", "ReconnectScene", "MainMenuScene", "MatchingScene", "DuelScene", "DuelResultScene", "SpecialMissionScene",
            "FriendScene", "DeckEditor", "ShopScene", "WorldmapScene", "RoguelikeScene", "RankResultScene", "RankStandbyScene",
            "EventModeScene", "BattleScene", "GuildScene", "CardGetScene", "OperationScene", "RegistrationScene",
            "ArenaPreparationScene", "DecomposeScene", "CardBookScene", "CampaignComics01", "StoryCH1Comics_P1", "StoryCH1Comics_P2",
        };

        static readonly DateTimeOffset EntryTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);

        readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

        public AssetServer()
        {
            var dependencies = new SortedDictionary<string, string[]>(StringComparer.Ordinal);
            foreach (var scene in Scenes)
            {
                var name = ZenviRen.AssetBundle.AssetBundleManager.BundleNameOfScene(scene);
                bundles[name] = Zip(("assets/scenes/" + scene.ToLower() + ".unity", new byte[0]));
                dependencies[name] = new string[0];
            }
            var manifest = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { bundles = dependencies }));
            foreach (var platform in Platforms)
                bundles[platform] = Zip(("assetbundlemanifest.json", manifest));
        }

        /// <summary>The bundle list: hash, size right-aligned in 12 columns, path, as the client writes its own list.</summary>
        public string List()
        {
            var text = new StringBuilder();
            foreach (var bundle in bundles.OrderBy(b => b.Key, StringComparer.Ordinal))
                text.AppendFormat("{0}{1,12} {2}\r\n", Convert.ToHexString(MD5.HashData(bundle.Value)).ToLowerInvariant(), bundle.Value.Length, bundle.Key);
            return text.ToString();
        }

        /// <summary>The answer to a path under the asset server: the list or a bundle, or null.</summary>
        public byte[] Get(string path)
        {
            if (path == "List.txt") return Encoding.UTF8.GetBytes(List());
            return bundles.TryGetValue(path, out var bundle) ? bundle : null;
        }

        static byte[] Zip(params (string name, byte[] data)[] entries)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var (name, data) in entries)
                {
                    var entry = zip.CreateEntry(name);
                    entry.LastWriteTime = EntryTime;
                    using var s = entry.Open();
                    s.Write(data, 0, data.Length);
                }
            }
            return stream.ToArray();
        }
    }
}
