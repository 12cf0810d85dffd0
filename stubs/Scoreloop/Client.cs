// Stand-in for the leaderboard SDK's client and controllers: an in-memory server for the run, replying on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Scoreloop.CoreSocial.API.Model;
using UnityEngine;
using Range = Scoreloop.CoreSocial.API.Model.Range;

namespace Scoreloop.CoreSocial.API
{
	public enum UserLoadScope
	{
		User_Scope_Full
	}

	// The game's keys and options: the in-memory server needs none of them.
	public class ConfigurationBuilder
	{
		public void SetGame(string name, Version version, string id, string secret, string currency)
		{
		}

		public void SetOption(string key, object value)
		{
		}

		public void SetAwardsContent(string content, object images)
		{
		}
	}

	public class ScoreloopClient
	{
		public ScoreloopClient(ConfigurationBuilder configuration)
		{
			Session = new Session { User = Server.LocalUser };
		}

		public int Timeout { get; set; }
		public Session Session { get; private set; }

		public ISessionController CreateSessionController() { return new SessionController(); }
		public IUserController CreateUserController() { return new UserController(); }
		public IScoreController CreateScoreController() { return new ScoreController(); }
		public IScoresController CreateScoresController() { return new ScoresController(); }
	}

	public interface IRequestController
	{
		Exception Error { get; }
		event EventHandler<RequestControllerEventArgs<IRequestController>> RequestFailed;
	}

	public interface ISessionController : IRequestController
	{
	}

	public interface IUserController : IRequestController
	{
		User User { get; }
		event EventHandler<RequestControllerEventArgs<IUserController>> UserLoaded;
		event EventHandler<RequestControllerEventArgs<IUserController>> UserUpdated;
		void Load(UserLoadScope scope);
		void Update(string login, string email);
	}

	public interface IScoreController : IRequestController
	{
		Score Score { get; }
		event EventHandler<RequestControllerEventArgs<IScoreController>> ScoreSubmitted;
		Score CreateScore(double result, double minorResult, int mode);
		void Submit(Score score);
	}

	public interface IScoresController : IRequestController
	{
		Score[] Scores { get; }
		event EventHandler<RequestControllerEventArgs<IScoresController>> ScoresLoaded;
		ScoreSearchList CreateScoreSearchList(ScoreSearchListTimeScope timeScope);
		void LoadScores(ScoreSearchList searchList, Range range, int mode);
	}

	// The server: one local user and the scores of each mode, kept for the run.
	internal static class Server
	{
		static User localUser;
		internal static readonly Dictionary<int, List<Score>> scores = new Dictionary<int, List<Score>>();

		internal static User LocalUser
		{
			get
			{
				if (localUser == null)
				{
					string id = SystemInfo.deviceUniqueIdentifier;
					localUser = new User { Login = "Player_" + id.Substring(0, Math.Min(6, id.Length)) };
				}
				return localUser;
			}
		}
	}

	// Delivers the server's replies one frame after the request, from a hidden object that outlives level loads.
	internal class ServerReplies : MonoBehaviour
	{
		static ServerReplies instance;
		static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		internal static void Send(Action reply)
		{
			if (!instance)
			{
				GameObject go = new GameObject("_ScoreloopReplies");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<ServerReplies>();
			}
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, reply));
		}

		void Update()
		{
			List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < Time.frameCount);
			pending.RemoveAll(p => p.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> p in due)
				p.Value();
		}
	}

	internal class RequestController : IRequestController
	{
		public Exception Error { get; protected set; }
		public event EventHandler<RequestControllerEventArgs<IRequestController>> RequestFailed;

		protected void Fail(string message)
		{
			ServerReplies.Send(() =>
			{
				Error = new Exception(message);
				if (RequestFailed != null)
					RequestFailed(this, new RequestControllerEventArgs<IRequestController>(this, Error));
			});
		}
	}

	internal class SessionController : RequestController, ISessionController
	{
	}

	internal class UserController : RequestController, IUserController
	{
		public User User { get; private set; }
		public event EventHandler<RequestControllerEventArgs<IUserController>> UserLoaded;
		public event EventHandler<RequestControllerEventArgs<IUserController>> UserUpdated;

		public void Load(UserLoadScope scope)
		{
			ServerReplies.Send(() =>
			{
				User = Server.LocalUser;
				if (UserLoaded != null)
					UserLoaded(this, new RequestControllerEventArgs<IUserController>(this, null));
			});
		}

		// An empty login is refused.
		public void Update(string login, string email)
		{
			if (string.IsNullOrEmpty(login) || login.Trim().Length == 0)
			{
				Fail("The login must not be empty.");
				return;
			}
			Server.LocalUser.Login = login;
			ServerReplies.Send(() =>
			{
				User = Server.LocalUser;
				if (UserUpdated != null)
					UserUpdated(this, new RequestControllerEventArgs<IUserController>(this, null));
			});
		}
	}

	internal class ScoreController : RequestController, IScoreController
	{
		public Score Score { get; private set; }
		public event EventHandler<RequestControllerEventArgs<IScoreController>> ScoreSubmitted;

		public Score CreateScore(double result, double minorResult, int mode)
		{
			return new Score { Result = result, MinorResult = minorResult, Mode = mode };
		}

		public void Submit(Score score)
		{
			if (score == null)
			{
				Fail("No score to submit.");
				return;
			}
			score.User = Server.LocalUser;
			if (!Server.scores.ContainsKey(score.Mode))
				Server.scores[score.Mode] = new List<Score>();
			Server.scores[score.Mode].Add(score);
			ServerReplies.Send(() =>
			{
				Score = score;
				if (ScoreSubmitted != null)
					ScoreSubmitted(this, new RequestControllerEventArgs<IScoreController>(this, null));
			});
		}
	}

	internal class ScoresController : RequestController, IScoresController
	{
		public Score[] Scores { get; private set; }
		public event EventHandler<RequestControllerEventArgs<IScoresController>> ScoresLoaded;

		public ScoreSearchList CreateScoreSearchList(ScoreSearchListTimeScope timeScope)
		{
			return new ScoreSearchList { TimeScope = timeScope };
		}

		// The mode's scores, best first (Result high to low, then MinorResult low to high), in the range asked for.
		public void LoadScores(ScoreSearchList searchList, Range range, int mode)
		{
			List<Score> list = Server.scores.ContainsKey(mode) ? Server.scores[mode] : new List<Score>();
			Score[] found = list.OrderByDescending(s => s.Result).ThenBy(s => s.MinorResult)
				.Skip(Math.Max(range.Location, 0)).Take(Math.Max(range.Length, 0)).ToArray();
			ServerReplies.Send(() =>
			{
				Scores = found;
				if (ScoresLoaded != null)
					ScoresLoaded(this, new RequestControllerEventArgs<IScoresController>(this, null));
			});
		}
	}
}
