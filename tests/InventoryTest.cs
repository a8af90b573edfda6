/*
 * Checks DataManager's inventory merge. CheckMergInventory answers whether the added items fit in
 * a given number of free slots and leaves the lists alone. StartMergInventory writes the merged
 * stacks and equipment into the source lists.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class InventoryTest : GameTest
{
    // Item 6 stacks to 10, item 30 to 99.
    List<DataStateItemUsable> srcUse = new List<DataStateItemUsable>() { new DataStateItemUsable() { id = 6, quan = 7 } };
    /// <summary>
    /// The uids 0, 1 and 3 leave 2 as the lowest free uid and 4 as the next one.
    /// </summary>
    List<DataStateItemEquipment> srcEquip = new[] { 0, 1, 3 }.Select(uid => new DataStateItemEquipment() { uid = uid, id = 300000 }).ToList();
    List<DataStateItemUsable> addUse = new List<DataStateItemUsable>() {
        new DataStateItemUsable() { id = 6, quan = 3 },
        new DataStateItemUsable() { id = 30, quan = 150 },
        new DataStateItemUsable() { id = 6, quan = 4 } };
    List<DataStateItemEquipment> addEquip = new List<DataStateItemEquipment>() { new DataStateItemEquipment() { id = 350000 }, new DataStateItemEquipment() { id = 420500 } };

    [Fact]
    public void MergeCheckCountsNewStacksAndEquipmentWithoutChangingAnything()
    {
        // Item 6: 7 tops up the stack of 7 and opens one; item 30: 150 takes two; equipment two.
        Assert.True(DataManager.CheckMergInventory(srcUse, srcEquip, addUse, addEquip, 5));
        // The merge needs five slots, so a limit of four is one short.
        Assert.False(DataManager.CheckMergInventory(srcUse, srcEquip, addUse, addEquip, 4));
        // Null add lists need no slots, so they fit even with zero free.
        Assert.True(DataManager.CheckMergInventory(srcUse, srcEquip, null, null, 0));
        Assert.Equal((1, 7, 3), (srcUse.Count, srcUse[0].quan, srcEquip.Count));
    }

    [Fact]
    public void MergeTopsUpStacksAndGivesEquipmentTheFreeUids()
    {
        DataManager.StartMergInventory(srcUse, srcEquip, addUse, addEquip);
        // The two item 6 entries are summed and split into stacks of 10 before item 30 is placed,
        // so the stacks are grouped by id.
        Assert.Equal(new[] { (6, 10), (6, 4), (30, 99), (30, 51) }, srcUse.Select(item => (item.id, item.quan)));
        // Each new piece of equipment is appended and given the smallest uid still unused: first
        // 2, then 4.
        Assert.Equal(new[] { 0, 1, 3, 2, 4 }, srcEquip.Select(item => item.uid));
    }
}
