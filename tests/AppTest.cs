using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the app as the example does: en-US, upright, and a saved-data folder of its own.
/// </summary>
public abstract class AppTest
{
    protected AppTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "banknotes-test-" + Guid.NewGuid());
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Input.deviceOrientation = DeviceOrientation.Unknown;
        Host.Start();
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }
}
