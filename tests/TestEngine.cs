/*
 * Gives each test a reset engine and its own temporary folder for persistent data, and undoes both
 * on Dispose.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine with its own empty PlayerPrefs folder, for tests that need no scene.</summary>
    public abstract class TestEngine : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the resource folder a test may change.
        /// </summary>
        readonly string m_resources = Resources.Folder;
        protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected TestEngine()
        {
            Engine.Reset();
            Application.persistentDataPath = m_dataPath;
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            Engine.Reset();
            Resources.Folder = m_resources;
            if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
        }
    }
}
