/*
 * Singleton that turns a chapter and level index into a fresh board instance. The first request
 * for a chapter loads that chapter's Levels asset from Resources and caches it, and
 * LoadCurrentLevel uses the pair last stored through SetLevel or the properties.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelmelio.Core.Utils;

namespace Pelmelio.Core.Data
{
	public class LevelManager : Singleton <LevelManager>
	{
		public string LevelsPath = "GM3Framework/Levels";
		public string SetLevelsName = "Levels_";

		protected int currentLevel;
		protected int currentChapter;

		public int CurrentLevel { get => currentLevel; set => currentLevel = value; }
		public int CurrentChapter { get => currentChapter; set => currentChapter = value; }

		protected Dictionary<int, Levels> levels = new Dictionary<int, Levels>();

		protected LevelManager()
		{
		}

        public virtual GameObject LoadCurrentLevel()
        {
            return LoadLevel(currentChapter, currentLevel);
        }

        public virtual GameObject LoadLevel(int chapter, int index)
		{
            GameObject p = GetPrefab(chapter, index);
			if (p == null)
			{
				return null;
			}

			// Each call instantiates a new copy of the prefab; a null result means the chapter
			// holds no info for that index.
			return GameObject.Instantiate(p);
		}

		public virtual void SetLevel(int chapter, int level)
		{
			CurrentLevel = level;
			CurrentChapter = chapter;
		}

		private GameObject GetPrefab(int chapter, int index)
        {
            if (!levels.ContainsKey(chapter))
            {
				// With the defaults, chapter 2 looks up a resource named Levels_2 inside
				// LevelsPath, joined by PathUtils.Combine.
				var resourcePath = SetLevelsName + chapter;
				var completePath = PathUtils.Combine(LevelsPath, resourcePath);
                var newLevels = (Levels)Resources.Load(completePath, typeof(Levels));
                levels.Add(chapter, newLevels);
            }

            var info = levels[chapter].GetLevelInfo(index);
            if (info == null)
            {
                return null;
            }

            return info.prefabLevel;
        }        
	}
}
