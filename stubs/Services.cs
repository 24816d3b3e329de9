// Stand-in for Unity Gaming Services (Core, Authentication, Cloud Save, Leaderboards): sign-in and cloud servers are not rebuilt; accounts, saves and scores
// are kept in files beside PlayerPrefs, read at start and written after each change, as the servers keep them between starts. Own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Unity.Services.Core
{
    public class RequestFailedException : Exception
    {
        public int ErrorCode { get; }

        public RequestFailedException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public static class UnityServices
    {
        public static Task InitializeAsync()
        {
            // Completes without setting anything up. The real InitializeAsync must finish before
            // other services can be used, or they throw. Every service call here works whether or
            // not this was awaited.
            return service_frames.later(() => true);
        }
    }

    internal static class service_frames
    {
        // completes on the next game frame, as a network call would; the work runs there too
        internal static Task<T> later<T>(Func<T> work)
        {
            var tcs = new TaskCompletionSource<T>();
            global::UnityEngine.Runner.next_frame(() =>
            {
                try { tcs.SetResult(work()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }
    }
}

namespace Unity.Services.Authentication
{
    using Unity.Services.Core;

    public class AuthenticationException : RequestFailedException
    {
        public AuthenticationException(int errorCode, string message) : base(errorCode, message) { }
    }

    public class PlayerInfo
    {
        public string Username { get; set; }
        public string Id { get; set; }
    }

    public class AuthenticationService
    {
        class user_account
        {
            public string username, password, id, name;
        }

        class accounts_file
        {
            public Dictionary<string, user_account> by_username = new Dictionary<string, user_account>();
            public Dictionary<string, user_account> by_openid = new Dictionary<string, user_account>();
        }

        const int invalid_input = 400, wrong_credentials = 401, unknown_user = 404, conflict = 409;
        const string id_chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static AuthenticationService Instance { get; } = new AuthenticationService();

        accounts_file accounts = new accounts_file();
        HashSet<string> ids = new HashSet<string>();
        user_account current;

        AuthenticationService() { }

        public bool IsSignedIn => current != null;
        public string PlayerId => current?.id;
        public string PlayerName => current?.name;
        public PlayerInfo PlayerInfo => current == null ? null : new PlayerInfo { Username = current.username, Id = current.id };

        //read at start; signed out
        public static void load()
        {
            Instance.accounts = global::UnityEngine.kept_files.read<accounts_file>("accounts.json");
            Instance.ids = new HashSet<string>(Instance.accounts.by_username.Values.Concat(Instance.accounts.by_openid.Values).Select(a => a.id));
            Instance.current = null;
        }

        void keep() => global::UnityEngine.kept_files.write("accounts.json", accounts);

        public Task SignUpWithUsernamePasswordAsync(string username, string password)
        {
            return service_frames.later(() =>
            {
                check_signed_out();
                if (string.IsNullOrWhiteSpace(username)) throw new AuthenticationException(invalid_input, "Username cannot be empty.");
                if (accounts.by_username.ContainsKey(username)) throw new AuthenticationException(conflict, "Username already exists.");
                // Only the length is checked here. The real service also rejects passwords over 30
                // characters, or passwords that lack an uppercase letter, a lowercase letter, a
                // digit and a symbol. It also restricts usernames to 3 to 20 allowed characters,
                // so sign-ups accepted here may fail there.
                if (password == null || password.Length < 8) throw new AuthenticationException(invalid_input, "Password must be at least 8 characters long.");
                var a = new user_account { username = username, password = password, id = new_id() };
                accounts.by_username[username] = a;
                keep();
                return current = a;
            });
        }

        public Task SignInWithUsernamePasswordAsync(string username, string password)
        {
            return service_frames.later(() =>
            {
                check_signed_out();
                if (username == null || !accounts.by_username.TryGetValue(username, out var a)) throw new AuthenticationException(unknown_user, "Invalid username or password: no such user.");
                if (a.password != password) throw new AuthenticationException(wrong_credentials, "Invalid username or password.");
                return current = a;
            });
        }

        public Task SignInWithOpenIdConnectAsync(string idProviderName, string idToken)
        {
            return service_frames.later(() =>
            {
                check_signed_out();
                if (string.IsNullOrWhiteSpace(idToken)) throw new AuthenticationException(invalid_input, "OpenID Connect token cannot be empty.");
                string key = idProviderName + "\n" + idToken;
                if (!accounts.by_openid.TryGetValue(key, out var a))
                {
                    accounts.by_openid[key] = a = new user_account { id = new_id() };
                    keep();
                }
                return current = a;
            });
        }

        public Task<string> UpdatePlayerNameAsync(string playerName)
        {
            return service_frames.later(() =>
            {
                if (current == null) throw new AuthenticationException(wrong_credentials, "Player is not signed in.");
                if (string.IsNullOrWhiteSpace(playerName)) throw new AuthenticationException(invalid_input, "Player name cannot be empty.");
                // The name is stored and returned exactly as given. The real service appends a '#'
                // and a four-digit number to the name it keeps and returns.
                current.name = playerName;
                keep();
                return playerName;
            });
        }

        /// <summary>
        /// clearCredentials is ignored. The real service deletes its cached session token when the
        /// argument is true, but this stub keeps no session token.
        /// </summary>
        public void SignOut(bool clearCredentials = false)
        {
            current = null;
        }

        void check_signed_out()
        {
            if (current != null) throw new AuthenticationException(conflict, "Invalid state: the player is already signed in.");
        }

        string new_id()
        {
            string id;
            do id = new string(Enumerable.Range(0, 28).Select(_ => id_chars[System.Random.Shared.Next(id_chars.Length)]).ToArray());
            while (!ids.Add(id));
            return id;
        }
    }
}

namespace Unity.Services.CloudSave.Models
{
    public class ItemValue
    {
        readonly string json;

        public ItemValue(string json) { this.json = json; }

        public T GetAs<T>() => JsonConvert.DeserializeObject<T>(json);
    }

    public class Item
    {
        public string Key;
        public ItemValue Value;
    }
}

namespace Unity.Services.CloudSave
{
    using Unity.Services.Authentication;
    using Unity.Services.CloudSave.Models;
    using Unity.Services.Core;

    public class CloudSaveService
    {
        internal static Dictionary<string, Dictionary<string, string>> saves = new Dictionary<string, Dictionary<string, string>>();

        public static CloudSaveService Instance { get; } = new CloudSaveService();

        public CloudSaveData Data { get; } = new CloudSaveData();

        public static void load() => saves = global::UnityEngine.kept_files.read<Dictionary<string, Dictionary<string, string>>>("cloudsave.json");

        internal static string signed_in_id()
        {
            return AuthenticationService.Instance.PlayerId ?? throw new RequestFailedException(401, "Cloud Save: player is not signed in.");
        }
    }

    public class CloudSaveData
    {
        public PlayerData Player { get; } = new PlayerData();
    }

    public class PlayerData
    {
        public Task SaveAsync(Dictionary<string, object> data)
        {
            return service_frames.later(() =>
            {
                string id = CloudSaveService.signed_in_id();
                if (!CloudSaveService.saves.TryGetValue(id, out var store)) CloudSaveService.saves[id] = store = new Dictionary<string, string>();
                foreach (var kv in data) store[kv.Key] = JsonConvert.SerializeObject(kv.Value);
                global::UnityEngine.kept_files.write("cloudsave.json", CloudSaveService.saves);
                return true;
            });
        }

        public Task<Dictionary<string, Item>> LoadAsync(ISet<string> keys)
        {
            return service_frames.later(() =>
            {
                string id = CloudSaveService.signed_in_id();
                var found = new Dictionary<string, Item>();
                if (CloudSaveService.saves.TryGetValue(id, out var store))
                    foreach (var key in keys)
                        if (store.TryGetValue(key, out var json)) found[key] = new Item { Key = key, Value = new ItemValue(json) };
                return found;
            });
        }
    }
}

namespace Unity.Services.Leaderboards.Models
{
    public class LeaderboardEntry
    {
        public string PlayerId { get; }
        public string PlayerName { get; }
        public int Rank { get; }
        public double Score { get; }

        public LeaderboardEntry(string playerId, string playerName, int rank, double score)
        {
            PlayerId = playerId; PlayerName = playerName; Rank = rank; Score = score;
        }
    }

    public class LeaderboardScoresPage
    {
        public List<LeaderboardEntry> Results { get; }

        public LeaderboardScoresPage(List<LeaderboardEntry> results) { Results = results; }
    }
}

namespace Unity.Services.Leaderboards
{
    using Unity.Services.Authentication;
    using Unity.Services.Core;
    using Unity.Services.Leaderboards.Models;

    public class LeaderboardsService
    {
        class score_row
        {
            public string id, name;
            public double score;
            public long seq;
        }

        static Dictionary<string, Dictionary<string, score_row>> boards = new Dictionary<string, Dictionary<string, score_row>>();
        static long next_seq;

        public static LeaderboardsService Instance { get; } = new LeaderboardsService();

        public static void load()
        {
            boards = global::UnityEngine.kept_files.read<Dictionary<string, Dictionary<string, score_row>>>("leaderboards.json");
            next_seq = boards.Values.SelectMany(b => b.Values).Select(r => r.seq + 1).DefaultIfEmpty(0).Max();
        }

        public Task<LeaderboardEntry> AddPlayerScoreAsync(string leaderboardId, double score)
        {
            return service_frames.later(() =>
            {
                var auth = AuthenticationService.Instance;
                string id = auth.PlayerId ?? throw new RequestFailedException(401, "Leaderboards: player is not signed in.");
                if (!boards.TryGetValue(leaderboardId, out var board)) boards[leaderboardId] = board = new Dictionary<string, score_row>();
                // The new score always replaces the player's earlier one. The real service applies
                // the leaderboard's configured update rule, such as keeping only the best score.
                board[id] = new score_row { id = id, name = auth.PlayerName, score = score, seq = next_seq++ };
                global::UnityEngine.kept_files.write("leaderboards.json", boards);
                return ranked(leaderboardId).First(e => e.PlayerId == id);
            });
        }

        public Task<LeaderboardScoresPage> GetScoresAsync(string leaderboardId)
        {
            return service_frames.later(() => new LeaderboardScoresPage(ranked(leaderboardId)));
        }

        static List<LeaderboardEntry> ranked(string leaderboardId)
        {
            if (leaderboardId == null || !boards.TryGetValue(leaderboardId, out var board)) return new List<LeaderboardEntry>();
            // Every entry comes back in one list, highest score first, with earlier submissions
            // winning ties. The real service returns results a page at a time and can be
            // configured to sort ascending.
            return board.Values.OrderByDescending(r => r.score).ThenBy(r => r.seq)
                .Select((r, i) => new LeaderboardEntry(r.id, r.name, i, r.score)).ToList();
        }
    }
}
