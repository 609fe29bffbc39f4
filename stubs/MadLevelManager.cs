// Stand-in for the MadLevelManager asset (level manager): a working replacement written from what src/ calls,
// over the level configuration that ships with the game as src/MadLevelConfiguration.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace MadLevelManager
{
	public static class MadLevel
	{
		public enum Type { Level, Other }

		static MadLevelConfiguration configuration;
		static int extensionsPlayed;
		public static string currentLevelName, currentGroupName, arguments;

		/// <summary>Read from MadLevelConfiguration.json on first use, unless another one is set.</summary>
		public static MadLevelConfiguration activeConfiguration
		{
			get => configuration ??= JsonSerializer.Deserialize<MadLevelConfiguration>(
				File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MadLevelConfiguration.json")),
				new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
			set => configuration = value;
		}

		static MadLevelConfiguration.Level current => activeConfiguration.FindLevelByName(currentLevelName);

		public static bool hasExtension => current.extensions.Count > 0;

		public static void LoadLevelByName(string levelName)
		{
			MadLevelConfiguration.Level level = activeConfiguration.FindLevelByName(levelName);
			currentLevelName = level.name;
			currentGroupName = activeConfiguration.groups.First(g => g.id == level.groupId).name;
			arguments = level.arguments;
			extensionsPlayed = 0;
			Application.LoadLevel(level.sceneName);
		}

		static MadLevelConfiguration.Level NextInGroup(Type type)
		{
			return activeConfiguration.levels.Where(l => l.groupId == current.groupId && l.type == type && l.order > current.order)
				.OrderBy(l => l.order).FirstOrDefault();
		}

		public static bool HasNextInGroup(Type type) => NextInGroup(type) != null;

		public static void LoadNextInGroup(Type type) => LoadLevelByName(NextInGroup(type).name);

		public static bool CanContinue() => extensionsPlayed < current.extensions.Count;

		/// <summary>Loads the next extension scene of the current level.</summary>
		public static void Continue() => Application.LoadLevel(current.extensions[extensionsPlayed++]);
	}

	public class MadLevelConfiguration
	{
		public List<Group> groups = new List<Group>();
		public List<Level> levels = new List<Level>();

		public Level FindLevelByName(string levelName) => levels.FirstOrDefault(l => l.name == levelName);

		public Group FindGroupByName(string groupName) => groups.FirstOrDefault(g => g.name == groupName);

		public class Level
		{
			public string name, sceneName, arguments;
			public MadLevel.Type type;
			public int groupId, order;
			/// <summary>Scenes played after this level, in order.</summary>
			public List<string> extensions = new List<string>();
		}

		public class Group
		{
			public int id;
			public string name;
		}
	}

	public static class MadLevelProfile
	{
		public static void SetCompleted(string levelName, bool completed) => PlayerPrefs.SetInt(levelName + "_completed", completed ? 1 : 0);
	}
}
