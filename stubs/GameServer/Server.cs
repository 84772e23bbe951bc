// Stand-in for the game's server: a small HTTP server on 127.0.0.1 answering every path that
// src/RalreVio/Connect.cs posts to (point N5_SERVER_URL at http://127.0.0.1:PORT) and the check-ip page that
// N5GameServerIf reads (N5_CHECKIP_URL = http://127.0.0.1:PORT/checkip). Users, rankings, coupons, products,
// testers, notice and the setting XML live in memory, seeded from seed.json beside it. Every answer is HTTP 200
// {"state","message","remark","data"} with data a JSON-encoded string, state 0 for success. An order is
// credited (to the user's DeltaGem) only by MarkPaid, a test's own call; no run pays.
// Program: dotnet run --project stubs/GameServer -- PORT [SEED]; in-process: new Server(seed).Start(port) / Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	// The fields of RalreVio.UserInfo, then the server's own (sent too; the client ignores them).
	public class User
	{
		public string UserIdx, Email = "", NickName = "", Uuid = "", RegId = "", RegistDate = "-1";
		public int Level = 1, Gem, RecentWave = 1, DeltaGem, SetLevel, SetRecentWave, DailyCount;
		public long Exp, Gold, DeltaGold, SetExp;
		public int[] HaveKnight = { }, HaveKnightReserve = { }, DeltaHaveKnight = { };
		public int AchievementStage, AchievementLevel, TutorialStep, ShareReward;
		public string Device, LastDay, ShareDay, RankDate;
		public int Days, RankLevel, Stage, Att;
		public List<string> Coupons = new List<string>();
	}

	public class Product { public string ProductIdx, ProductDesc, Explan; public float Amount, AmountExtra, TotalFee; }
	public class Coupon { public string CouponNo, Gold = "0", Gem = "0", HaveKnight = "", Until; }
	public class Seed
	{
		public string Notice = "", Setting = "";
		public List<string> Testers = new List<string>();
		public List<Product> Products = new List<Product>();
		public List<Coupon> Coupons = new List<Coupon>();
		public List<User> Users = new List<User>();
	}

	public class Server
	{
		static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public readonly Seed Data;
		public readonly List<string> Calls = new List<string>(); // the path of each request, in order
		readonly Dictionary<string, (User u, Product p)> orders = new Dictionary<string, (User, Product)>();
		int nextUser = 1000, nextOrder;
		WebApplication app;
		public string Url { get; private set; }

		public Server(string seedPath = null)
		{
			Data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")), Opt);
			nextUser = Data.Users.Select(x => int.Parse(x.UserIdx)).Append(nextUser).Max();
		}

		public static void Main(string[] args)
		{
			var s = new Server(args.Length > 1 ? args[1] : null);
			s.Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
			Console.WriteLine("Game server stand-in on " + s.Url);
			s.app.WaitForShutdown();
		}

		// Port 0 takes a free one; returns the port bound.
		public int Start(int port)
		{
			var b = WebApplication.CreateSlimBuilder();
			b.Logging.ClearProviders();
			b.WebHost.UseUrls("http://127.0.0.1:" + port);
			app = b.Build();
			app.MapGet("/checkip", (HttpContext c) => Results.Content("<html><head><title>Current IP Check</title></head><body>Current IP Address: "
				+ c.Connection.RemoteIpAddress.MapToIPv4() + "</body></html>", "text/html"));
			app.MapPost("/{**path}", async (HttpContext c) =>
			{
				var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
				var name = Path.GetFileName(c.Request.Path.Value);
				object r;
				lock (Data)
				{
					Calls.Add(name);
					try { r = Answer(name, k => f.TryGetValue(k, out var v) ? v.ToString() : "", c.Connection.RemoteIpAddress.MapToIPv4().ToString()); }
					catch (Exception e) { r = Resp(1, e.Message); }
				}
				if (r == null) return Results.NotFound();
				return Results.Content(Json(r), "application/json");
			});
			app.Start();
			Url = app.Urls.First();
			return new Uri(Url).Port;
		}

		public void Stop() { app?.StopAsync().Wait(); app = null; }

		// Marks an order paid once: its gems go into the buyer's DeltaGem, sent with the next select.
		public bool MarkPaid(string orderId)
		{
			lock (Data)
			{
				if (!orders.Remove(orderId, out var o)) return false;
				o.u.DeltaGem += (int)(o.p.Amount + o.p.AmountExtra);
				return true;
			}
		}

		static object Resp(int state, string message = "", string data = "") => new { state, message, remark = "", data };
		static string Json(object o) => JsonSerializer.Serialize(o, Opt);
		static int[] Ids(string s) => s.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
		static string Today => DateTime.Now.ToString("yyyy-MM-dd");

		// The user as UserInfo, with its one-shot deltas, sets and attendance count cleared once sent; each
		// delta or set is kept in the value the client applies it to (N5GameServerIf.ApplyUserDataDelta).
		static string Take(User u)
		{
			u.ShareReward = u.ShareDay == Today ? 0 : 1;
			var s = Json(u);
			u.Gold += Math.Max(u.DeltaGold, 0); u.Gem += Math.Max(u.DeltaGem, 0);
			u.HaveKnightReserve = u.HaveKnightReserve.Concat(u.DeltaHaveKnight).ToArray();
			if (u.SetExp > 0) u.Exp = u.SetExp;
			if (u.SetLevel > 0) u.Level = u.SetLevel;
			if (u.SetRecentWave > 0) u.RecentWave = u.SetRecentWave;
			u.DeltaGold = u.SetExp = 0;
			u.DeltaGem = u.SetLevel = u.SetRecentWave = u.DailyCount = 0;
			u.DeltaHaveKnight = new int[0];
			return s;
		}

		object Answer(string name, Func<string, string> F, string ip)
		{
			var u = Data.Users.Find(x => x.UserIdx == F("UserIdx"));
			if (u == null && F("UserIdx") != "") return Resp(name == "_updateUser.php" ? 100 : 1, "no such user");
			var coupon = Data.Coupons.Find(x => x.CouponNo == F("CouponNo"));
			bool expired = coupon?.Until != null && string.CompareOrdinal(coupon.Until, Today) < 0;
			switch (name)
			{
				case "_auth.php":
				case "_auth_quicksdk.php":
					var dev = name == "_auth_quicksdk.php" ? F("uid") : F("deviceuuid") != "" ? F("deviceuuid") : F("token");
					u = Data.Users.Find(x => x.Device == dev);
					if (u == null) Data.Users.Add(u = new User { UserIdx = (++nextUser).ToString(), Device = dev, Uuid = dev });
					if (u.LastDay != Today) { u.LastDay = Today; u.DailyCount = ++u.Days; }
					return Resp(0, data: Take(u));
				case "_selectUser.php": return Resp(0, data: Take(u));
				case "_updateUser.php":
					u.Level = int.Parse(F("Level")); u.Exp = long.Parse(F("Exp")); u.Gold = long.Parse(F("Gold"));
					u.Gem = int.Parse(F("Gem")); u.RecentWave = int.Parse(F("RecentWave")); u.RegistDate = F("RegistDate");
					u.Uuid = F("Uuid"); u.HaveKnight = Ids(F("HaveKnight")); u.HaveKnightReserve = Ids(F("HaveKnightReserve"));
					return Resp(0);
				case "_deleteUser.php": Data.Users.Remove(u); return Resp(0);
				case "_selectProductInfo.php": return Resp(0, data: Json(new { Items = Data.Products }));
				case "_purchase.php":
					var p = Data.Products.Find(x => x.ProductDesc == F("productDesc"));
					if (p == null) return Resp(1, "no such product");
					var order = "ORDER-" + (++nextOrder).ToString("D4");
					orders[order] = (u, p);
					return Resp(0, data: order);
				case "_useCoupon.php":
					if (coupon == null) return Resp(4, "invalid coupon");
					if (u.Coupons.Contains(coupon.CouponNo)) return Resp(2, "coupon used");
					if (expired) return Resp(3, "coupon expired");
					u.Coupons.Add(coupon.CouponNo);
					u.DeltaGold += long.Parse(coupon.Gold); u.DeltaGem += int.Parse(coupon.Gem);
					u.DeltaHaveKnight = u.DeltaHaveKnight.Concat(Ids(coupon.HaveKnight)).ToArray();
					return Resp(0, data: Json(new { coupon.Gold, coupon.Gem, coupon.HaveKnight }));
				case "_checkCoupon.php": return coupon == null ? Resp(4, "invalid coupon") : expired ? Resp(3, "coupon expired") : Resp(0);
				case "_updateShareReward.php": u.ShareDay = Today; return Resp(0);
				case "_updateRanking.php":
					u.RankLevel = Math.Max(u.RankLevel, int.Parse(F("Level"))); u.Stage = Math.Max(u.Stage, int.Parse(F("Stage")));
					u.Att = Math.Max(u.Att, int.Parse(F("Att"))); u.RankDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
					return Resp(0);
				case "_selectRanking.php":
					var type = F("RankType");
					Func<User, int> v = type == "0" ? x => x.RankLevel : type == "1" ? x => x.Stage : x => x.Att;
					var ranked = Data.Users.Where(x => x.RankDate != null).OrderByDescending(v).ToList();
					var rows = ranked.Take(100).Prepend(u).Select(x => new
					{
						x.UserIdx, x.NickName, Rank = (x.RankDate == null ? 0 : 1 + ranked.Count(y => v(y) > v(x))).ToString(),
						Level = x.RankLevel, x.Stage, x.Att, UpdateDate = x.RankDate ?? ""
					});
					return Resp(0, data: Json(new { Ranking = rows }));
				case "_updateAchievement.php": u.AchievementStage = int.Parse(F("Stage")); u.AchievementLevel = int.Parse(F("Level")); return Resp(0);
				case "_updateNickName.php":
					if (F("NickName") == "" || Data.Users.Any(x => x != u && x.NickName == F("NickName"))) return Resp(1, "nickname taken");
					u.NickName = F("NickName");
					return Resp(0);
				case "_selectNotice.php": return Resp(0, Data.Notice);
				case "_isTester.php": return Data.Testers.Contains(ip) ? Resp(0) : Resp(1, "not a tester");
				case "_selectSetting.php": return Resp(0, Data.Setting);
				case "_updateTutorialStep.php": u.TutorialStep = Math.Max(u.TutorialStep, int.Parse(F("Value"))); return Resp(0);
			}
			return null;
		}
	}
}
