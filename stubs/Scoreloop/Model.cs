// Stand-in for the leaderboard SDK's data model: users, scores, search lists and the request event arguments.
using System;

namespace Scoreloop.CoreSocial.API.Model
{
	public class RequestControllerEventArgs<T> : EventArgs
	{
		public RequestControllerEventArgs(T controller, Exception error)
		{
			Controller = controller;
			Error = error;
		}

		public T Controller { get; private set; }
		public Exception Error { get; private set; }
	}

	public class User
	{
		public string Login { get; internal set; }
	}

	public class Session
	{
		public User User { get; internal set; }
	}

	public class Score
	{
		public double Result { get; internal set; }
		public double MinorResult { get; internal set; }
		public int Mode { get; internal set; }
		public User User { get; internal set; }
	}

	public enum ScoreSearchListTimeScope
	{
		AllTime
	}

	public class ScoreSearchList
	{
		public ScoreSearchListTimeScope TimeScope { get; internal set; }
	}

	// A slice of a list: Length entries from Location on.
	public struct Range
	{
		public Range(int location, int length)
		{
			Location = location;
			Length = length;
		}

		public int Location;
		public int Length;
	}
}
