// Stand-in for the UITest UI test framework and Unity's [UnityTest]: only what the project's scripts call.
// A test is a coroutine: LoadScene waits for the scene, Press clicks a named button once it can be clicked,
// WaitFor waits for a condition and fails after a timeout (scaled and wall-clock time both past it).
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UnityTestAttribute : Attribute
    {
    }
}

public class UITest
{
    protected const float WaitTimeout = 10f;

    /// <summary>Runs a [UnityTest] coroutine on the frame loop, as the test runner does. Returns whether
    /// it ran to its end with no exception (a failing step is logged and kept in Host.Exceptions).</summary>
    public static bool Run(IEnumerator test, float seconds = 60f)
    {
        int errors = Host.Exceptions.Count;
        var runner = new GameObject("UITestRunner").AddComponent<UITestRunner>();
        UnityEngine.Object.DontDestroyOnLoad(runner);
        var co = runner.StartCoroutine(test);
        Host.RunUntil(() => co == null || runner.Finished(co), seconds);
        bool finished = co == null || runner.Finished(co);
        UnityEngine.Object.Destroy(runner.gameObject);
        return finished && Host.Exceptions.Count == errors;
    }

    protected IEnumerator LoadScene(string name)
    {
        yield return SceneManager.LoadSceneAsync(name);
    }

    protected IEnumerator Press(string buttonName)
    {
        yield return WaitFor(new ButtonAccessible(buttonName));
        GameObject.Find(buttonName).GetComponent<Button>().onClick.Invoke();
        yield return null;
    }

    protected IEnumerator WaitFor(Condition condition)
    {
        float start = Time.unscaledTime;
        var clock = Stopwatch.StartNew();
        while (!condition.Satisfied())
        {
            if (Time.unscaledTime - start > WaitTimeout && clock.Elapsed.TotalSeconds > WaitTimeout)
                throw new TimeoutException("Operation timed out: " + condition);
            yield return null;
        }
    }

    protected abstract class Condition
    {
        protected readonly string path;

        protected Condition(string path) { this.path = path; }

        public abstract bool Satisfied();

        public override string ToString() { return GetType().Name + " '" + path + "'"; }
    }

    protected class ObjectAppeared : Condition
    {
        public ObjectAppeared(string path) : base(path) { }

        public override bool Satisfied() { return GameObject.Find(path) != null; }
    }

    class ButtonAccessible : Condition
    {
        public ButtonAccessible(string path) : base(path) { }

        public override bool Satisfied()
        {
            var go = GameObject.Find(path);
            var button = go == null ? null : go.GetComponent<Button>();
            return button != null && button.isActiveAndEnabled && button.interactable;
        }
    }

    class UITestRunner : MonoBehaviour
    {
        internal bool Finished(Coroutine co) { return co.done; }
    }
}
