/*
 * Gives each test a fresh engine and a console capture: the constructor resets EngineLoop and
 * redirects Console.Out into a buffer, Output reads it, and Dispose restores the console and
 * resets again so nothing carries into the next test.
 */
using System;
using System.IO;
using UnityEngine;

namespace Game.Tests.Ui
{
    /// <summary>
    /// Starts each test on an empty engine and keeps what the game prints.
    /// </summary>
    public abstract class EngineTestBase : IDisposable
    {
        private readonly TextWriter _originalOut;
        private readonly StringWriter _output = new StringWriter();

        protected EngineTestBase()
        {
            EngineLoop.Reset();
            _originalOut = Console.Out;
            Console.SetOut(_output);
        }

        protected string Output
        {
            get { return _output.ToString(); }
        }

        protected static string TextOf(string objectName)
        {
            var tmp = EngineLoop.Find<TMPro.TMP_Text>(objectName);
            // Tries a TextMesh Pro text first, then falls back to a UI Text.
            return tmp != null ? tmp.text : EngineLoop.Find<UnityEngine.UI.Text>(objectName).text;
        }

        public void Dispose()
        {
            Console.SetOut(_originalOut);
            EngineLoop.Reset();
        }
    }
}
