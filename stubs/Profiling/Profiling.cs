// Stand-in for the game host: the profiler, which is off here.
using System;

namespace SeltaVel.Profiling
{
	public static class P
	{
		public static bool Active => false;
	}

	public interface IProfile
	{
		float Start();
		void Finish(float startTime);
		void Finish();
	}

	public interface IProfileCollection
	{
	}

	/// <summary>One instance of each profiler module, made on first use.</summary>
	public abstract class AbstractModule<T> where T : AbstractModule<T>, new()
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
					_instance.OnAdd(new ProfileCollection());
				}
				return _instance;
			}
		}

		public abstract void OnAdd(IProfileCollection collection);

		private class ProfileCollection : IProfileCollection
		{
		}
	}
}

namespace SeltaVel.Profiling.ProfileTypes
{
	public class Grouping
	{
		public Grouping(IProfileCollection collection, string name)
		{
		}
	}

	/// <summary>A timing entry; with the profiler off it records nothing.</summary>
	public class BasicProfileInDefault : IProfile
	{
		public BasicProfileInDefault(IProfileCollection collection, Grouping parent, string name)
		{
		}

		public float Start() => 0f;

		public void Finish(float startTime)
		{
		}

		public void Finish()
		{
		}
	}
}
