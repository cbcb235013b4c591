using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of every test: a fresh engine, SDK stand-in and save folder, and the game's static singletons cleared,
/// as at a new launch of the game (data tables that static constructors fill are kept).
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// One folder per test instance, so no test sees another test's saves.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Restart();
    }

    /// <summary>Quits and launches the game again: the save folder stays.</summary>
    protected void Restart()
    {
        // Restart keeps dataPath, so saved files survive into the next launch.
        Engine.Reset(dataPath);
        LightGameSDK.ResetForTests();
        ClearStatics();
    }

    static readonly Dictionary<FieldInfo, object> launchValues = new Dictionary<FieldInfo, object>();

    static void ClearStatics()
    {
        HashSet<Type> seen = new HashSet<Type>();
        foreach (Type type in typeof(GameController).Assembly.GetTypes())
        {
            // Base types in the game assembly are walked too, so statics declared on a base such
            // as a generic singleton are cleared. seen limits each type to one pass.
            for (Type t = type; t != null && t.Assembly == typeof(GameController).Assembly; t = t.BaseType)
            {
                // Static fields of an open generic type cannot be read or set.
                if (t.ContainsGenericParameters || !seen.Add(t))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field counts as a singleton if it holds a Unity object, a delegate, or the
                    // type's own generic argument, as a Singleton<T> instance would.
                    bool singleton = typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType) || t.GetGenericArguments().Contains(f.FieldType);
                    // Const and readonly fields are left alone, as are other reference fields such
                    // as lists.
                    if (!f.IsLiteral && !f.IsInitOnly && singleton)
                    {
                        f.SetValue(null, null);
                    }
                    else if (!f.IsLiteral && !f.IsInitOnly && f.FieldType.IsValueType)
                    {
                        // settings such as PlayerManager.playerMaxCount go back to their launch values
                        if (!launchValues.TryGetValue(f, out object value))
                        {
                            // The first value seen, at the first test's start, is kept as the
                            // launch value.
                            launchValues[f] = value = f.GetValue(null);
                        }
                        f.SetValue(null, value);
                    }
                }
            }
        }
    }

    public void Dispose()
    {
        // Errors are copied before Reset. The assertion comes last so the save folder is removed
        // even when it fails.
        List<Exception> errors = Engine.Errors.ToList();
        Engine.Reset();
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
        Assert.Empty(errors);
    }

    protected static void Click(Button button) => button.onClick.Invoke();

    protected static void Activate(params Component[] components)
    {
        foreach (Component c in components)
        {
            c.gameObject.SetActive(true);
        }
    }
}
