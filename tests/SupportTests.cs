/*
 * Tests for the support helpers. SOLNOTECAnalog holds a value between Min and Max and raises
 * onAnalog when the value changes. A held raise or lower steps once at once and then repeats on
 * timers set by startTimer and incrementTimer. The tests also cover Ramp, the conversions to and
 * from the Crestron scale, and Scale. SOLNOTECCopy and SOLNOTECDump convert between bytes,
 * strings, escape text and hex dumps. SOLNOTECFile writes, flags, lists and deletes files in a
 * folder given as a path ending in a slash.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using SOLNOTEC.Support;

public class AnalogTests
{
    [Fact]
    public void RaiseHeldStepsAndRepeatsUntilMaxThenLowerStopsAtMin()
    {
        var values = new ConcurrentQueue<ushort>();
        // Short timers make the repeats finish well within the wait, and Max of 5 gives the point
        // where they stop.
        using var analog = new SOLNOTECAnalog() { Max = 5, startTimer = 10, incrementTimer = 10 };
        analog.onAnalog += values.Enqueue;

        // Pressing steps once at once, giving 1, and then repeats until Max.
        analog.Raise(true);
        Assert.Equal((ushort)1, analog.uShortValue);
        Assert.True(SpinWait.SpinUntil(() => analog.uShortValue == 5, 5000));
        // Once released, the value must not change again. The first event reported 1 and the last
        // reported 5.
        analog.Raise(false);
        Assert.False(SpinWait.SpinUntil(() => analog.uShortValue != 5, 300));
        Assert.Equal((ushort)1, values.First());
        Assert.Equal((ushort)5, values.Last());

        analog.updateAnalog(2);
        // Lowering from 2 with the default Min stops at 0 and stays there while the button is
        // still held.
        analog.Lower(true);
        Assert.True(SpinWait.SpinUntil(() => analog.uShortValue == 0, 5000));
        Assert.False(SpinWait.SpinUntil(() => analog.uShortValue != 0, 300));
        analog.Lower(false);
    }

    [Fact]
    public void HeldRaiseLosesNoConcurrentUpdate()
    {
        // With 1 ms timers, a repeat runs while this thread keeps writing the value. A repeat that
        // read 1000 and wrote 1001 after the reset to 0 would fail the check below, so the check
        // requires each step and each updateAnalog not to interleave.
        using var analog = new SOLNOTECAnalog() { Max = ushort.MaxValue, startTimer = 1, incrementTimer = 1 };
        analog.Raise(true);
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < 2000)
        {
            analog.updateAnalog(1000);
            analog.updateAnalog(0);
            Assert.True(analog.uShortValue < 1000);
        }
        analog.Raise(false);
    }

    [Fact]
    public void UpdateAnalogRaisesOnceAndRampReachesTarget()
    {
        var values = new ConcurrentQueue<ushort>();
        using var analog = new SOLNOTECAnalog();
        analog.onAnalog += values.Enqueue;

        // updateAnalog raises onAnalog exactly once, with the new value.
        analog.updateAnalog(40);
        Assert.Equal(new ushort[] { 40 }, values.ToArray());

        // Ramp reaches the target over time, and its last event carries 50.
        analog.Ramp(50);
        Assert.True(SpinWait.SpinUntil(() => analog.uShortValue == 50, 10000));
        Assert.True(SpinWait.SpinUntil(() => values.Last() == 50, 5000));

        int count = values.Count;
        // Ramping to the current value still raises one event straight away.
        analog.Ramp(50);
        Assert.Equal(count + 1, values.Count);
    }

    [Fact]
    public void ConversionsClampAtTheirBounds()
    {
        // Input below 0 or above 100 percent is clamped to the 0 and 100 percent constants.
        Assert.Equal(SOLNOTECAnalog.Crestron0Percent, SOLNOTECAnalog.ToCrestron(-5));
        Assert.Equal(SOLNOTECAnalog.Crestron1Percent, SOLNOTECAnalog.ToCrestron(1));
        Assert.Equal(SOLNOTECAnalog.Crestron99Percent, SOLNOTECAnalog.ToCrestron(99));
        Assert.Equal(SOLNOTECAnalog.Crestron100Percent, SOLNOTECAnalog.ToCrestron(250));
        Assert.Equal((ushort)0, SOLNOTECAnalog.FromCrestron(0));
        Assert.Equal((ushort)50, SOLNOTECAnalog.FromCrestron(SOLNOTECAnalog.ToCrestron(50)));
        Assert.Equal((ushort)100, SOLNOTECAnalog.FromCrestron(SOLNOTECAnalog.Crestron100Percent));

        Assert.Equal((short)7, SOLNOTECAnalog.Scale(3, 10, 10, 7, 9));
        Assert.Equal((short)75, SOLNOTECAnalog.Scale(25, 100, 0, 0, 100));

        var analog = new SOLNOTECAnalog() { Min = 2, Max = 4 };
        // With Min 2 and Max 4, stepping up from 3 or 4 stops at 4, and stepping down from 3 or 2
        // stops at 2.
        Assert.Equal((ushort)4, analog.IncrementCrestron(3));
        Assert.Equal((ushort)4, analog.IncrementCrestron(4));
        Assert.Equal((ushort)2, analog.DecrementCrestron(3));
        Assert.Equal((ushort)2, analog.DecrementCrestron(2));
    }
}

public class CopyDumpTests
{
    [Fact]
    public void BytesAndStringsRoundTrip()
    {
        byte[] data = { 0x00, 0x41, 0x0D, 0xFF };
        // The round trip covers 0x00 and 0xFF unchanged. Null becomes an empty string or an empty
        // array.
        Assert.Equal(data, SOLNOTECCopy.StringToBytes(SOLNOTECCopy.BytesToString(data)));
        Assert.Equal(string.Empty, SOLNOTECCopy.BytesToString(null));
        Assert.Empty(SOLNOTECCopy.StringToBytes(null));
    }

    [Fact]
    public void ToBinaryStringExpandsOnlyWholeValidEscapes()
    {
        // Hex digits in \x escapes may be upper or lower case. A \x with a non-hex digit or with
        // fewer than two digits stays as literal text.
        Assert.Equal("PWR\r\n", SOLNOTECCopy.ToBinaryString("PWR\\x0d\\x0A"));
        Assert.Equal("\\xZ1", SOLNOTECCopy.ToBinaryString("\\xZ1"));
        Assert.Equal("A\\x0", SOLNOTECCopy.ToBinaryString("A\\x0"));
        Assert.Equal(string.Empty, SOLNOTECCopy.ToBinaryString(null));
    }

    [Fact]
    public void HexSeparatesEveryTwentyBytes()
    {
        // Each character or byte is written as two hex digits separated by spaces after the lead
        // text. A null lead counts as empty. After 20 bytes the literal text \x0D\x0A replaces the
        // space before the 21st byte.
        Assert.Equal("rx: 4F 4B 0D", SOLNOTECDump.Hex("rx: ", "OK\r"));
        Assert.Equal("lead", SOLNOTECDump.Hex("lead", new byte[0]));
        string hex = SOLNOTECDump.Hex(null, new byte[21]);
        Assert.Equal(string.Join(" ", Enumerable.Repeat("00", 20)) + "\\x0D\\x0A00", hex);
    }
}

public class FileTests
{
    [Fact]
    public void WriteListFlagAndDeleteInAFolder()
    {
        // A fresh temp folder is used. The trailing slash is needed because the helpers join
        // folder and name directly, as in dir + "b.json".
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
        try
        {
            // The folder does not exist yet, so WriteAtomic must create it, and the second write
            // replaces "one".
            SOLNOTECFile.WriteAtomic(dir, "b.json", "one");
            SOLNOTECFile.WriteAtomic(dir, "b.json", "two");
            Assert.Equal("two", File.ReadAllText(dir + "b.json"));
            // A leftover .tmp file must not appear in List.
            File.WriteAllText(dir + "c.json.tmp", "left over");

            SOLNOTECFile.SetFlag(dir, "a.flag", true);
            Assert.True(SOLNOTECFile.Exists(dir, "a.flag"));
            Assert.Equal(new[] { "a.flag", "b.json" }, SOLNOTECFile.List(dir));

            // Setting the flag to false deletes its file. After this, List is empty even though
            // the .tmp file remains, and a missing folder gives an empty list instead of an error.
            SOLNOTECFile.SetFlag(dir, "a.flag", false);
            SOLNOTECFile.Delete(dir, "b.json");
            Assert.False(SOLNOTECFile.Exists(dir, "a.flag"));
            Assert.Empty(SOLNOTECFile.List(dir));
            Assert.Empty(SOLNOTECFile.List(dir + "missing/"));
        }
        finally
        {
            // Runs even when an assertion fails, so the temp folder and everything in it is always
            // removed.
            Directory.Delete(dir, true);
        }
    }
}
