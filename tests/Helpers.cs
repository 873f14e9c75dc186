/*
 * Supplies the base fixture for the engine tests. Each test class derives from EngineScene and
 * builds objects through Make or MakeUI, which records them. Simulated time moves forward with
 * Step, floats and vectors are compared with Near, and Dispose destroys every recorded object. The
 * assembly attribute turns off parallel test runs, because all tests step the same static Engine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the engine's part for one test: makes objects, steps frames and destroys what it made.</summary>
public class EngineScene : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    public GameObject Make(string name = "go", Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        made.Add(go);
        return go;
    }

    public GameObject MakeUI(string name = "ui", Transform parent = null, params Type[] components)
    {
        // RectTransform goes first in the list, so the object is created as a UI element before
        // the caller's own components are added.
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        return Make(name, parent, types.ToArray());
    }

    public static void Step(int frames = 1, float dt = 0.1f)
    {
        for (int i = 0; i < frames; i++) Engine.Step(dt);
    }

    public static void Near(float expected, float actual, float tolerance = 1e-3f) =>
        Assert.True(Math.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");

    public virtual void Dispose()
    {
        foreach (var go in made) UnityEngine.Object.Destroy(go);
        // A zero-length step lets the queued destroys take effect before the next test begins.
        Engine.Step(0);
    }
}
