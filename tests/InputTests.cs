using System;
using System.Runtime.InteropServices;
using mivaVel.Input;
using mivaVel.Input.RawInput;
using Xunit;

/// <summary>
/// The parts of mivaVel's touch input that load under Mono: contact ids and raw mouse records.
/// DeviceIDManager is one process-wide instance, so each test frees the ids it takes.
/// </summary>
public class InputTests
{
    [Fact]
    public void KeyedIdMapsItsKeyToOneIdUntilTheIdIsDeleted()
    {
        DeviceIDManager ids = DeviceIDManager.Instance;
        const int key = 70001;

        int id = ids.AssignID(key);
        Assert.True(ids.DoesIDExist(key));
        Assert.Equal(id, ids.GetID(key));

        // A second id for the same key is refused, and the first mapping stays.
        Assert.Throws<InvalidOperationException>(() => ids.AssignID(key));
        Assert.Equal(id, ids.GetID(key));

        Assert.True(ids.DeleteID(id));
        Assert.False(ids.DoesIDExist(key));
        Assert.Throws<InvalidOperationException>(() => ids.GetID(key));
        Assert.False(ids.DeleteID(id));
    }

    [Fact]
    public void FreedIdsAreHandedOutAgainAndARefusedKeyTakesNone()
    {
        DeviceIDManager ids = DeviceIDManager.Instance;
        int first = ids.AssignID();
        int second = ids.AssignID();
        int third = ids.AssignID();
        ids.DeleteID(second);
        Assert.Equal(second, ids.AssignID());

        int keyed = ids.AssignID(70002);
        int lowestFree = ids.AssignID();
        ids.DeleteID(lowestFree);
        Assert.Throws<InvalidOperationException>(() => ids.AssignID(70002));
        int next = ids.AssignID();
        Assert.Equal(lowestFree, next);

        foreach (int id in new[] { first, second, third, keyed, next })
        {
            ids.DeleteID(id);
        }
    }

    /// <summary>
    /// A RAWMOUSE record laid out as Windows writes it: usFlags at 0, usButtonFlags at 4,
    /// usButtonData at 6, ulRawButtons at 8, lLastX at 12, lLastY at 16.
    /// </summary>
    [Theory]
    [InlineData(0x0001, true, false)]   // left down
    [InlineData(0x0002, false, true)]   // left up
    [InlineData(0x0005, true, false)]   // left and right down
    [InlineData(0x000A, false, true)]   // left and right up
    [InlineData(0x0004, false, false)]  // right down only
    [InlineData(0x0400, false, false)]  // wheel, with its delta in usButtonData
    public void RawMouseRecordGivesLeftButtonAndMotion(int buttonFlags, bool leftDown, bool leftUp)
    {
        byte[] record = new byte[24];
        BitConverter.GetBytes((ushort)buttonFlags).CopyTo(record, 4);
        BitConverter.GetBytes((short)-120).CopyTo(record, 6);
        BitConverter.GetBytes(-7).CopyTo(record, 12);
        BitConverter.GetBytes(5).CopyTo(record, 16);
        GCHandle pinned = GCHandle.Alloc(record, GCHandleType.Pinned);
        RawMouse mouse = (RawMouse)Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), typeof(RawMouse));
        pinned.Free();

        InputSink.RawInputMouseEventArgs args = new InputSink.RawInputMouseEventArgs(new IntPtr(3), mouse);
        Assert.Equal(leftDown, args.IsLButtonDown);
        Assert.Equal(leftUp, args.IsLButtonUp);
        Assert.Equal((buttonFlags & 0x4) != 0, mouse.mouseUnion.IsFlagSet(RawMouseUnion.ButtonFlags.eRightButtonDown));
        Assert.Equal(-7, args.X);
        Assert.Equal(5, args.Y);
    }
}
