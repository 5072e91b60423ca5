// Stand-in for the game's REST server, its data side: the school, class, students, store catalogue and all the
// game sends (rounds, attempts, mastery heat maps, credits, purchases, multiplayer rounds, error reports), kept
// in memory and seeded from seed.json. Rounds are made from the problem pools of each operation and level.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public class Prob
{
    public string id;
    public string op;
    public int a;
    public int b;
    public int answer;
    public int blank;
    public int level;

    // The heat-map key: the client's Problem.Equation() with * and / for its × and ÷, which Statistics puts back
    // when it reads the maps.
    public string Key()
    {
        return blank == 1 ? "?" + op + b + "=" + answer : blank == 2 ? a + op + "?=" + answer : a + op + b + "=?";
    }

    public JsonObject ToJson()
    {
        return new JsonObject { ["id"] = id, ["created_at"] = "", ["updated_at"] = "", ["first_operand"] = a, ["second_operand"] = b,
            ["procedure"] = op, ["answer"] = answer, ["blank_position"] = blank, ["level"] = level };
    }
}

public class SprintRec
{
    public StudentRec s;
    public string type;
    public string op;
    public int level;
    public bool arcade;
    public bool submitted;
    public List<Prob> problems;
}

public class StudentRec
{
    public string id, login, password, easylogin, name, color, classId, procedure;
    public bool isGirl, finishedWalkthrough, disabled, done, learningDone;
    public int credits, level, pendingCards;
    public string lastType = "", status = "offline", scope = "";
    // Mastery per pool ("+1" ... "/3"), then per equation key; the values Statistics reads as heat maps.
    public Dictionary<string, Dictionary<string, int>> heat = new Dictionary<string, Dictionary<string, int>>();
    // Test results and scores, by their Statistics field names.
    public Dictionary<string, JsonNode> stats = new Dictionary<string, JsonNode>();
    // Per game type: total seconds played and the last time played (ticks).
    public Dictionary<string, double[]> play = new Dictionary<string, double[]>();
    public Dictionary<string, int> storeSeconds = new Dictionary<string, int>();
    public List<JsonObject> equipped = new List<JsonObject>();
    public List<JsonObject> purchases = new List<JsonObject>();

    public StudentRec(JsonObject j)
    {
        id = Db.S(j["id"]); login = Db.S(j["login"]); password = Db.S(j["password"]); easylogin = Db.S(j["easylogin"]);
        name = Db.S(j["name"]); color = Db.S(j["color"]); classId = j["class_id"] == null ? null : Db.S(j["class_id"]);
        isGirl = Db.B(j["is_girl"]); disabled = Db.B(j["disabled"]); credits = Db.I(j["credits"]);
        procedure = j["procedure"] == null ? "+" : Db.S(j["procedure"]);
        level = j["level"] == null ? 1 : Db.I(j["level"]);
        foreach (KeyValuePair<string, List<Prob>> pool in Db.Pools)
        {
            heat[pool.Key] = pool.Value.ToDictionary(p => p.Key(), p => 0);
        }
        // Each category starts with a free item bought and worn: the colour named by the student's colour.
        foreach (JsonObject cat in Db.Categories)
        {
            string uid = Db.S(cat["uid"]);
            List<JsonObject> free = Db.Unlockables.Where(u => Db.S(u["category"]) == uid && Db.I(u["cost"]) == 0).ToList();
            JsonObject pick = free.FirstOrDefault(u => uid == "COLOR" && Db.S(u["name"]) == color) ?? free.FirstOrDefault();
            if (pick != null)
            {
                Db.Buy(this, pick);
            }
        }
    }

    public JsonObject ToJson()
    {
        return new JsonObject { ["id"] = id, ["uid"] = login, ["name"] = name, ["email"] = login, ["is_girl"] = isGirl,
            ["color"] = color, ["finished_walkthrough"] = finishedWalkthrough };
    }

    public int Count(string pool, int min, int max)
    {
        return heat[pool].Values.Count(v => v >= min && v <= max);
    }
}

public static class Db
{
    public static readonly string[] Ops = { "+", "-", "*", "/" };
    public static readonly string[] OpNames = { "addition", "subtraction", "multiplication", "division" };
    public static readonly string[] Stems = { "store_display", "earth_defender", "moon_walker", "space_racer", "jetpack_party", "avatar",
        "jetpack_party_female", "avatar_female", "astronaut", "astronaut_female", "turret", "robot", "spaceship", "icon", "icon_2", "icon_3" };
    public static JsonObject Seed, School, Rules;
    public static Dictionary<string, JsonObject> Classes;
    public static List<JsonObject> Categories, Unlockables;
    public static Dictionary<string, List<Prob>> Pools = new Dictionary<string, List<Prob>>();
    public static Dictionary<string, Prob> ProbById = new Dictionary<string, Prob>();
    public static List<StudentRec> Students = new List<StudentRec>();
    public static Dictionary<string, SprintRec> Sprints = new Dictionary<string, SprintRec>();
    public static Dictionary<string, JsonObject> Rounds = new Dictionary<string, JsonObject>();
    public static Dictionary<string, JsonObject> CtfTeams = new Dictionary<string, JsonObject>();
    static readonly Random rnd = new Random();
    static int lastId = 20000;

    public static string NextId()
    {
        return (++lastId).ToString();
    }

    public static void Load(string path)
    {
        Seed = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        School = Seed["school"].AsObject();
        Rules = Seed["rules"].AsObject();
        Classes = Seed["classes"].AsArray().Select(n => n.AsObject()).ToDictionary(c => S(c["id"]));
        Categories = Seed["unlockable_categories"].AsArray().Select(n => n.AsObject()).ToList();
        Unlockables = Seed["unlockables"].AsArray().Select(n => n.AsObject()).ToList();
        for (int o = 0; o < 4; o++)
        {
            string op = Ops[o];
            // Levels 1 and 2: rows 1-6 and 7-12, each with the eleven facts 0..10 (as the dashboard grid lists them).
            for (int level = 1; level <= 2; level++)
            {
                List<Prob> list = new List<Prob>();
                for (int row = level * 6 - 5; row <= level * 6; row++)
                {
                    for (int k = 0; k <= 10; k++)
                    {
                        bool plain = op == "+" || op == "*";
                        int a = plain ? row : op == "-" ? row + k : row * k;
                        list.Add(MakeProb(op, level, list.Count, a, plain ? k : row, 3));
                    }
                }
                Pools[op + level] = list;
            }
            List<Prob> mixed = new List<Prob>();
            foreach (JsonNode e in Seed["level3"][op].AsArray())
            {
                mixed.Add(ParseProb(op, mixed.Count, S(e)));
            }
            Pools[op + 3] = mixed;
        }
        foreach (JsonNode n in Seed["students"].AsArray())
        {
            Students.Add(new StudentRec(n.AsObject()));
        }
    }

    static Prob MakeProb(string op, int level, int index, int a, int b, int blank)
    {
        int answer = op == "+" ? a + b : op == "-" ? a - b : op == "*" ? a * b : a / b;
        Prob p = new Prob { id = ((Array.IndexOf(Ops, op) + 1) * 1000 + level * 100 + index + 1).ToString(), op = op, a = a, b = b,
            answer = answer, blank = blank, level = level };
        ProbById[p.id] = p;
        return p;
    }

    // Solves an equation with one "?" (e.g. "?+4=6", "14/?=7", "2+9=?") into a full problem.
    static Prob ParseProb(string op, int index, string eq)
    {
        Match m = Regex.Match(eq, @"^(\?|\d+)[-+*/](\?|\d+)=(\?|\d+)$");
        string x = m.Groups[1].Value, y = m.Groups[2].Value, z = m.Groups[3].Value;
        int a, b;
        if (x == "?")
        {
            b = int.Parse(y);
            int c = int.Parse(z);
            a = op == "+" ? c - b : op == "-" ? c + b : op == "*" ? c / b : c * b;
        }
        else if (y == "?")
        {
            a = int.Parse(x);
            int c = int.Parse(z);
            b = op == "+" ? c - a : op == "-" ? a - c : op == "*" ? c / a : a / c;
        }
        else
        {
            a = int.Parse(x);
            b = int.Parse(y);
        }
        return MakeProb(op, 3, index, a, b, x == "?" ? 1 : y == "?" ? 2 : 3);
    }

    public static StudentRec Find(string login)
    {
        return Students.FirstOrDefault(s => string.Equals(s.login, login, StringComparison.OrdinalIgnoreCase));
    }

    public static int R(string rule)
    {
        return I(Rules[rule]);
    }

    public static string Name(string op)
    {
        return OpNames[Math.Max(0, Array.IndexOf(Ops, op))];
    }

    public static DateTime SchoolNow()
    {
        return DateTime.UtcNow.AddHours(D(School["schoolday"]["timezone_offset"]));
    }

    public static bool InSchoolHours()
    {
        JsonNode d = School["schoolday"];
        DateTime now = SchoolNow();
        if (B(d["weekdays_only"]) && (now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday))
        {
            return false;
        }
        int m = now.Hour * 60 + now.Minute;
        return m >= I(d["start_hour"]) * 60 + I(d["start_minute"]) && m <= I(d["end_hour"]) * 60 + I(d["end_minute"]);
    }

    public static int StoreSecondsToday(StudentRec s)
    {
        int sec;
        return s.storeSeconds.TryGetValue(SchoolNow().ToString("yyyy-MM-dd"), out sec) ? sec : 0;
    }

    // The kind of round the student plays next: pretest of a new level, learning cards after newly mastered
    // problems, a posttest once enough of the level is mastered (after at least one game round), else a game.
    public static string NextType(StudentRec s)
    {
        string pool = s.procedure + s.level;
        if (s.done)
        {
            return "Sprint::Game";
        }
        if (!s.stats.ContainsKey(Name(s.procedure) + "_level" + s.level + "_pretest_date"))
        {
            return "Sprint::Pretest";
        }
        if (s.pendingCards > 0 && s.Count(pool, int.MinValue, 6) > 0)
        {
            return "Sprint::Learning";
        }
        if (s.lastType == "Sprint::Game" && s.Count(pool, 7, int.MaxValue) * 100 >= Pools[pool].Count * R("posttest_mastered_percent"))
        {
            return "Sprint::Posttest";
        }
        return "Sprint::Game";
    }

    // The level an arcade round of an operation uses: finished operations give level 3, later ones level 1.
    public static int LevelFor(StudentRec s, string op)
    {
        int i = Array.IndexOf(Ops, op), cur = Array.IndexOf(Ops, s.procedure);
        return s.done || i < cur ? 3 : i == cur ? s.level : 1;
    }

    public static JsonObject MakeSprint(StudentRec s, string type, string op, int level, bool arcade)
    {
        List<Prob> pool = Pools[op + level];
        Dictionary<string, int> heat = s.heat[op + level];
        List<Prob> unmastered = pool.Where(p => heat[p.Key()] < 7).ToList();
        List<Prob> mastered = pool.Where(p => heat[p.Key()] >= 7).OrderBy(p => rnd.Next()).ToList();
        List<Prob> problems;
        if (type == "Sprint::Game")
        {
            // A regular round brings the next few unmastered problems plus some mastered ones to review; an arcade
            // round brings the whole level.
            if (!arcade)
            {
                unmastered = unmastered.Take(R("new_problems_per_round")).ToList();
                mastered = mastered.Take(R("review_problems_per_round")).ToList();
            }
            problems = unmastered.Concat(mastered).ToList();
        }
        else
        {
            problems = type == "Sprint::Learning" ? unmastered.Take(s.pendingCards).ToList()
                : pool.OrderBy(p => rnd.Next()).Take(R("test_problems")).ToList();
            unmastered = new List<Prob>();
            mastered = new List<Prob>();
        }
        string id = NextId(), now = Iso(DateTime.UtcNow);
        Sprints[id] = new SprintRec { s = s, type = type, op = op, level = level, arcade = arcade, problems = problems };
        return new JsonObject
        {
            ["id"] = id, ["created_at"] = now, ["updated_at"] = now, ["type"] = type, ["level"] = level.ToString(), ["procedure"] = op,
            ["arcade"] = arcade, ["student_id"] = s.id, ["problems"] = Arr(problems), ["mastered_problems"] = Arr(mastered),
            ["unmastered_problems"] = Arr(unmastered), ["attempts"] = new JsonArray(), ["points"] = 0, ["high_streak"] = 0,
            ["started_at"] = "", ["ended_at"] = "", ["gameplay_seconds"] = 0, ["gametype"] = ""
        };
    }

    static JsonArray Arr(List<Prob> list)
    {
        return new JsonArray(list.Select(p => (JsonNode)p.ToJson()).ToArray());
    }

    // A finished round: each attempt adds its weight to its problem's mastery; points become credits and scores;
    // tests record percent, date and minutes (a full score in time passes the level); game rounds that master new
    // problems unlock learning cards.
    public static void Submit(SprintRec sp, JsonObject body)
    {
        if (sp.submitted)
        {
            return;
        }
        sp.submitted = true;
        StudentRec s = sp.s;
        string pool = sp.op + sp.level, name = Name(sp.op);
        bool current = !sp.arcade && sp.op == s.procedure && sp.level == s.level;
        Dictionary<string, int> before = new Dictionary<string, int>(s.heat[pool]);
        HashSet<string> correct = new HashSet<string>();
        foreach (JsonNode a in body["attempts_attributes"] as JsonArray ?? new JsonArray())
        {
            Prob p;
            if (a == null || !ProbById.TryGetValue(S(a["problem_id"]), out p))
            {
                continue;
            }
            s.heat[p.op + p.level][p.Key()] += Math.Max(0, I(a["weight"]));
            if (B(a["correct"]))
            {
                correct.Add(p.id);
            }
        }
        int points = Math.Max(0, I(body["points"]));
        double seconds = D(body["gameplay_seconds"]);
        s.credits += points;
        s.stats[name + "_score"] = I(Stat(s, name + "_score")) + points;
        s.stats[name + "_high_score"] = Math.Max(I(Stat(s, name + "_high_score")), points);
        s.stats[name + "_high_streak"] = Math.Max(I(Stat(s, name + "_high_streak")), I(body["high_streak"]));
        string game = S(body["gametype"]);
        if (game.Length > 0)
        {
            double[] old;
            s.play[game] = new double[] { (s.play.TryGetValue(game, out old) ? old[0] : 0) + seconds, DateTime.UtcNow.Ticks };
        }
        if (sp.type == "Sprint::Pretest" || sp.type == "Sprint::Posttest")
        {
            string f = name + "_level" + sp.level + (sp.type == "Sprint::Pretest" ? "_pretest" : "_posttest");
            int percent = sp.problems.Count == 0 ? 0 : sp.problems.Count(p => correct.Contains(p.id)) * 100 / sp.problems.Count;
            s.stats[f + "_percent"] = percent;
            s.stats[f + "_date"] = Iso(DateTime.UtcNow);
            s.stats[f + "_duration"] = Math.Round(seconds / 60, 2);
            if (current && percent == 100 && seconds / 60 <= R("test_minutes"))
            {
                Advance(s);
                return;
            }
        }
        else if (sp.type == "Sprint::Learning")
        {
            s.pendingCards = 0;
            s.learningDone = true;
        }
        else if (current)
        {
            Dictionary<string, int> heat = s.heat[pool];
            int newly = heat.Count(kv => before[kv.Key] < 7 && kv.Value >= 7), left = heat.Count(kv => kv.Value < 7);
            if (newly > 0 && left > 0)
            {
                s.pendingCards = Math.Min(R("learning_cards"), left);
            }
        }
        if (current)
        {
            s.lastType = sp.type;
        }
    }

    static void Advance(StudentRec s)
    {
        s.pendingCards = 0;
        s.lastType = "";
        if (s.level < 3)
        {
            s.level++;
        }
        else if (s.procedure != "/")
        {
            s.procedure = Ops[Array.IndexOf(Ops, s.procedure) + 1];
            s.level = 1;
        }
        else
        {
            s.done = true;
        }
    }

    static JsonNode Stat(StudentRec s, string field)
    {
        JsonNode v;
        return s.stats.TryGetValue(field, out v) ? v : null;
    }

    public static JsonObject SchoolStats(StudentRec s)
    {
        JsonObject c = Classes[s.classId];
        JsonNode d = School["schoolday"];
        string pool = s.procedure + s.level, name = Name(s.procedure);
        // A student new to a level after the first (no pretest there yet) is welcomed to it, one who finished
        // everything hears so; the keys are the dashboard's. Anyone else gets the class message.
        string message = s.done ? "GameCompleted" : (s.procedure != "+" || s.level > 1) && Stat(s, name + "_level" + s.level + "_pretest_date") == null
            ? char.ToUpper(name[0]) + name.Substring(1) + "Level" + s.level + "Welcome" : S(c["message"]);
        return new JsonObject
        {
            ["school_name"] = S(School["name"]), ["school_id"] = S(School["id"]), ["school_location"] = S(School["location"]),
            ["course_name"] = S(c["course_name"]), ["course_id"] = S(c["course_id"]), ["current_grade"] = S(c["grade"]),
            ["sprint_type"] = NextType(s), ["credits"] = s.credits, ["has_completed_a_learning_card_round"] = s.learningDone,
            ["schoolday_start_hour"] = I(d["start_hour"]), ["schoolday_start_minute"] = I(d["start_minute"]),
            ["schoolday_end_hour"] = I(d["end_hour"]), ["schoolday_end_minute"] = I(d["end_minute"]),
            ["schoolday_timezone_offset"] = I(d["timezone_offset"]), ["in_school_hours"] = InSchoolHours(),
            ["current_level"] = s.level, ["current_procedure"] = s.procedure,
            ["mastered_problems_count"] = s.Count(pool, 7, int.MaxValue), ["semi_mastered_problems_count"] = s.Count(pool, 3, 6),
            ["total_problems_count"] = Pools[pool].Count, ["message_for_student_on_dashboard"] = message,
            ["time_spent_on_agent_store_today"] = StoreSecondsToday(s).ToString()
        };
    }

    public static JsonObject TestStats(StudentRec s)
    {
        JsonObject o = new JsonObject();
        foreach (string name in OpNames)
        {
            foreach (string f in new[] { "_score", "_high_score", "_high_streak" })
            {
                o[name + f] = I(Stat(s, name + f));
            }
            for (int level = 1; level <= 3; level++)
            {
                foreach (string t in new[] { "_pretest", "_posttest" })
                {
                    string f = name + "_level" + level + t;
                    o[f + "_percent"] = I(Stat(s, f + "_percent"));
                    o[f + "_date"] = S(Stat(s, f + "_date"));
                    o[f + "_duration"] = D(Stat(s, f + "_duration"));
                }
            }
        }
        return o;
    }

    // The heat maps from the given operation on, in the order Statistics cuts them apart: each one a JSON text
    // of equation key -> mastery, the next key right after it.
    public static JsonObject Heatmaps(StudentRec s, string fromOp)
    {
        JsonObject o = new JsonObject();
        for (int i = Math.Max(0, Array.IndexOf(Ops, fromOp)); i < 4; i++)
        {
            for (int level = 1; level <= 3; level++)
            {
                JsonObject map = new JsonObject();
                foreach (KeyValuePair<string, int> kv in s.heat[Ops[i] + level])
                {
                    map[kv.Key] = kv.Value;
                }
                o[OpNames[i] + "_level" + level + "_heatmap_hash"] = map.ToJsonString(Program.Opts);
            }
        }
        return o;
    }

    // Class time per game (most played first; a student below 5th takes the 5th row with a "?"), Jetpack Party
    // placings from the multiplayer rounds, and what every classmate wears.
    public static JsonObject Leaderboard(StudentRec me)
    {
        List<StudentRec> cls = Students.Where(x => x.classId == me.classId && !x.disabled).ToList();
        JsonObject o = new JsonObject();
        foreach (string[] g in new[] { new[] { "platform", "Moon Walker" }, new[] { "racer", "Space Racer" }, new[] { "defender", "Earth Defender" } })
        {
            List<StudentRec> ranked = cls.Where(x => x.play.ContainsKey(g[1])).OrderByDescending(x => x.play[g[1]][0]).ToList();
            List<StudentRec> shown = ranked.Take(5).ToList();
            bool question = ranked.IndexOf(me) >= 5;
            if (question)
            {
                shown[4] = me;
            }
            for (int p = 1; p <= 5; p++)
            {
                StudentRec x = p <= shown.Count ? shown[p - 1] : null;
                string k = g[0] + "_place_" + p;
                o[k + "_id"] = x == null ? "" : x.id;
                o[k + "_name"] = x == null ? "" : x.name;
                o[k + "_time"] = x == null ? "" : (int)x.play[g[1]][0] / 60 + ":" + ((int)x.play[g[1]][0] % 60).ToString("00");
                o[k + "_date"] = x == null ? "" : new DateTime((long)x.play[g[1]][1]).ToString("MMM d", CultureInfo.InvariantCulture);
                o[k + "_color"] = x == null ? "" : x.color;
                o[k + "_is_girl"] = x != null && x.isGirl;
            }
            o[g[0] + "_place_5_should_be_question"] = question;
        }
        Dictionary<StudentRec, int[]> places = cls.ToDictionary(x => x, x => new int[5]);
        foreach (JsonObject r in Rounds.Values.Where(r => B(r["finished"])))
        {
            List<KeyValuePair<string, int>> seats = Enumerable.Range(1, 4).Select(n => new KeyValuePair<string, int>(
                S(r["student_" + n + "_id"]), I(r["student_" + n + "_score"]))).Where(kv => kv.Key != "0" && kv.Key != "").OrderByDescending(kv => kv.Value).ToList();
            for (int i = 0; i < seats.Count; i++)
            {
                StudentRec x = cls.FirstOrDefault(c => c.id == seats[i].Key);
                if (x != null)
                {
                    places[x][i]++;
                    places[x][4] += seats[i].Value;
                }
            }
        }
        List<StudentRec> jp = cls.Where(x => places[x].Take(4).Sum() > 0).OrderByDescending(x => places[x][0]).ThenByDescending(x => places[x][4]).ToList();
        bool jpQuestion = jp.IndexOf(me) >= 5;
        if (jpQuestion)
        {
            jp[4] = me;
        }
        string[] nth = { "1st", "2nd", "3rd", "4th" };
        for (int p = 1; p <= 5; p++)
        {
            StudentRec x = p <= jp.Count ? jp[p - 1] : null;
            string k = "jetpack_party_place_" + p;
            o[k + "_id"] = x == null ? "" : x.id;
            o[k + "_name"] = x == null ? "" : x.name;
            o[k + "_color"] = x == null ? "" : x.color;
            o[k + "_is_girl"] = x != null && x.isGirl;
            for (int i = 0; i < 4; i++)
            {
                o[k + "_" + nth[i] + "_rounds"] = (x == null ? 0 : places[x][i]).ToString();
            }
            o[k + "_score"] = (x == null ? 0 : places[x][4]).ToString();
        }
        o["jetpack_party_place_5_should_be_question"] = jpQuestion ? "true" : "false";
        o["class_name"] = S(Classes[me.classId]["name"]);
        o["user_equipped_unlockables"] = new JsonArray(cls.SelectMany(x => x.equipped).Select(e => e.DeepClone()).ToArray());
        return o;
    }

    public static JsonObject CategoryOf(JsonObject u)
    {
        return Categories.First(c => S(c["uid"]) == S(u["category"]));
    }

    // Records a purchase at the item's cost and wears it (the store equips what it sells).
    public static void Buy(StudentRec s, JsonObject u)
    {
        string now = Iso(DateTime.UtcNow);
        s.purchases.Add(new JsonObject { ["id"] = NextId(), ["created_at"] = now, ["updated_at"] = now, ["student_id"] = s.id,
            ["unlockable_id"] = S(u["id"]), ["cost"] = I(u["cost"]).ToString() });
        Equip(s, u);
    }

    public static JsonObject Equip(StudentRec s, JsonObject u)
    {
        string cat = S(CategoryOf(u)["id"]), now = Iso(DateTime.UtcNow);
        s.equipped.RemoveAll(e => S(e["unlockable_category_id"]) == cat);
        JsonObject entry = new JsonObject { ["id"] = NextId(), ["created_at"] = now, ["updated_at"] = now, ["student_id"] = s.id,
            ["unlockable_id"] = S(u["id"]), ["unlockable_category_id"] = cat };
        s.equipped.Add(entry);
        return entry;
    }

    public static string Iso(DateTime t)
    {
        return t.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }

    public static string S(JsonNode n)
    {
        return n == null ? "" : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
    }

    public static double D(JsonNode n)
    {
        double d;
        return double.TryParse(S(n), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    public static int I(JsonNode n)
    {
        return (int)Math.Round(D(n));
    }

    public static bool B(JsonNode n)
    {
        return n != null && (n.GetValueKind() == JsonValueKind.True || S(n) == "true" || S(n) == "1");
    }
}
