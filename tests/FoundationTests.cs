/*
 * Checks small engine-level helpers one behaviour at a time: a timed self-destroying effect and
 * its follow-up spawn, a transform follower, a one-shot async result, and binary-formatter
 * surrogates for engine value types. Each test builds its objects directly on the fresh host that
 * EngineTest provides and moves time forward with Seconds or Frames.
 */
using System.IO;
using System.Runtime.Serialization;
using Beldavik;
using Beldavik.Serialization.BinaryFormatter;
using MagicalFX;
using UnityEngine;
using Xunit;
using Formatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;

public class FoundationTests : EngineTest
{
    [Fact]
    public void LifeTimeDestroysItsObjectAfterItsLifetime()
    {
        var fx = new GameObject("fx").AddComponent<FX_LifeTime>();
        fx.LifeTime = 1f;
        Seconds(0.9f);
        // Unity's overloaded == treats a destroyed object as null, which Assert.Null would not see
        // because it compares references. At 0.9 s of a 1 s lifetime the object must still exist,
        // and by 1.1 s it must be gone.
        Assert.True(fx.gameObject != null);
        Seconds(0.2f);
        Assert.True(fx.gameObject == null);
    }

    [Fact]
    public void LifeTimeSpawnsItsFollowUpWhenItEnds()
    {
        var followUp = new GameObject("smoke").AsPrefab();
        var fx = new GameObject("fx").AddComponent<FX_LifeTime>();
        fx.LifeTime = 0.5f;
        fx.SpawnAfterDead = followUp;
        fx.transform.position = new Vector3(3, 0, 0);
        // 0.6 s passes the 0.5 s lifetime. The follow-up is then looked up by Unity's "(Clone)"
        // instance name and must stand where the effect stood.
        Seconds(0.6f);
        Assert.True(fx == null);
        GameObject spawned = GameObject.Find("smoke(Clone)");
        Assert.NotNull(spawned);
        Assert.Equal(new Vector3(3, 0, 0), spawned.transform.position);
    }

    [Fact]
    public void CopyTransformPositionFollowsItsTarget()
    {
        var target = new GameObject("target").transform;
        var follower = new GameObject("follower").AddComponent<CopyTransformPosition>();
        follower.Target = target;
        target.position = new Vector3(1, 2, 3);
        target.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Assert.Equal(target.position, follower.transform.position);
        // Unity's Quaternion == compares with a small tolerance, so it is used for the rotation
        // instead of Assert.Equal.
        Assert.True(target.rotation == follower.transform.rotation);
    }

    [Fact]
    public void AsyncTaskRaisesFinishedOnceAndKeepsTheFirstValue()
    {
        var task = new AsyncTask<int>();
        int finished = 0;
        task.Finished += t => finished++;
        Assert.True(task.keepWaiting);
        task.Finish(7);
        // The later Finish calls, with or without a value, must neither raise Finished again nor
        // replace the first value, 7.
        task.Finish(8);
        task.Finish();
        Assert.Equal(1, finished);
        Assert.Equal(7, task.Value);
        Assert.False(task.keepWaiting);
    }

    [Fact]
    public void SurrogatesRoundTripEngineValuesThroughBinaryFormatter()
    {
        var selector = new SurrogateSelector();
        var all = new StreamingContext(StreamingContextStates.All);
        selector.AddSurrogate(typeof(Vector3), all, new Vector3Surrogate());
        selector.AddSurrogate(typeof(Vector2), all, new Vector2Surrogate());
        selector.AddSurrogate(typeof(Quaternion), all, new QuaternionSurrogate());
        selector.AddSurrogate(typeof(Color32), all, new Color32Surrogate());
        selector.AddSurrogate(typeof(Rect), all, new RectSurrogate());
        // Each engine struct is mapped to its own surrogate, under a context that covers every
        // streaming state.
        var formatter = new Formatter { SurrogateSelector = selector };
        object[] values = { new Vector3(1, 2, 3), new Vector2(4, 5), new Quaternion(0.1f, 0.2f, 0.3f, 0.9f), new Color32(1, 2, 3, 4), new Rect(1, 2, 3, 4) };
        var stream = new MemoryStream();
        formatter.Serialize(stream, values);
        stream.Position = 0;
        var read = (object[])formatter.Deserialize(stream);
        Assert.Equal(values[0], read[0]);
        Assert.Equal(values[1], read[1]);
        Assert.Equal(values[2], read[2]);
        // Color32 and Rect are checked through one field each: alpha and height.
        Assert.Equal(((Color32)values[3]).a, ((Color32)read[3]).a);
        Assert.Equal(((Rect)values[4]).height, ((Rect)read[4]).height);
    }
}
