// Shared helpers: each test starts the game from the loading scene with its own data folder, as the start does.
using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class Scene : IDisposable
    {
        protected readonly string data = Path.Combine(Path.GetTempPath(), "caterpillar-tests", Guid.NewGuid().ToString("N"));

        protected Scene() { Directory.CreateDirectory(data); IAPManager.TestForgetPurchases(); }

        /// <summary>Saves the given PlayerPrefs, then starts the game and lets it settle.</summary>
        protected void StartGame(params (string key, int value)[] prefs)
        {
            Levels.Register(data);
            foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
            EngineHost.LoadLevel("_LoadingScene");
            EngineHost.Run(3f);
        }

        protected static Vector3 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        protected static void Click(Vector3 screen) { Program.Drag(screen.x, screen.y, screen.x, screen.y, 2); }

        protected static GameObject Caterpillar { get { return GameObject.FindWithTag("Caterpillar"); } }

        public void Dispose() { try { Directory.Delete(data, true); } catch (IOException) { } }
    }
}
