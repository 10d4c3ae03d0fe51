using System.Collections.Generic;
using MkMachine;
using Xunit;

namespace Tests
{
    public class MkMachineTests
    {
        [Fact]
        public void SetAllWritesTheCellsOfBothMasks()
        {
            LabelClass.LabelValueSets sets = new LabelClass.LabelValueSets(3, 2);
            sets.SetAll(LabelValueSetIds.Current, "A", -1, -1);
            sets.SetAll(LabelValueSetIds.Current, "B", 5, 2);
            Assert.Equal("A", sets[LabelValueSetIds.Current, 0, 0]);
            Assert.Equal("B", sets[LabelValueSetIds.Current, 0, 1]);
            Assert.Equal("A", sets[LabelValueSetIds.Current, 1, 1]);
            Assert.Equal("B", sets[LabelValueSetIds.Current, 2, 1]);
            Assert.Equal("", sets[LabelValueSetIds.Primary, 2, 1]);
        }

        [Fact]
        public void DirtyAndModificationMaskCompareCurrentWithSecondary()
        {
            LabelClass.LabelValueSets sets = new LabelClass.LabelValueSets(2, 2);
            sets.SetAll(LabelValueSetIds.Secondary, "1", -1, -1);
            sets.CopyAll(LabelValueSetIds.Current, LabelValueSetIds.Secondary);
            Assert.False(sets.IsDirty(LabelValueSetIds.Current, LabelValueSetIds.Secondary));
            sets[LabelValueSetIds.Current, 1, 0] = "2";
            Assert.True(sets.IsDirty(LabelValueSetIds.Current, LabelValueSetIds.Secondary));
            Assert.Equal(2, sets.ModificationMask(1, 0, false));
            Assert.Equal(1, sets.ModificationMask(0, 0, true));
            Assert.Equal(3, sets.ModificationMask(1, 0, true));

            LabelClass label = new LabelClass { Name = "A", Props = sets };
            LabelClass.LabelManagerClass manager = new LabelClass.LabelManagerClass();
            manager.LabelCollection.Add(label);
            Assert.True(manager.IsDirty());
            sets.CopyAll(LabelValueSetIds.Secondary, LabelValueSetIds.Current);
            Assert.False(manager.IsDirty());
        }

        [Fact]
        public void RowNotifiesOnlyRealChanges()
        {
            LabelClass.LabelValueRow row = new LabelClass.LabelValueRow(2, 0);
            List<string> changes = new List<string>();
            row.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            row[1] = "x";
            row[1] = "x";
            Assert.Equal("x", row[1]);
            Assert.Equal(new[] { "Item[]" }, changes);
        }

        [Fact]
        public void NewValuesAreValidatedByLabelType()
        {
            LabelClass label = new LabelClass { LabelType = LabelClass.LabelValueDataTypes.OneOf, OptionalValues = new[] { "LOW", "HIGH" } };
            Assert.True(label.ValidateNewLabelValue("HIGH"));
            Assert.False(label.ValidateNewLabelValue("high"));
            label.LabelType = LabelClass.LabelValueDataTypes.Int;
            Assert.True(label.ValidateNewLabelValue("12"));
            Assert.False(label.ValidateNewLabelValue("1.5"));
            label.LabelType = LabelClass.LabelValueDataTypes.Flt;
            Assert.True(label.ValidateNewLabelValue("1.5"));
            label.LabelType = LabelClass.LabelValueDataTypes.Def;
            Assert.True(label.ValidateNewLabelValue("NAME_1"));
            Assert.False(label.ValidateNewLabelValue(""));
            label.LabelType = LabelClass.LabelValueDataTypes.Str;
            Assert.True(label.ValidateNewLabelValue("some text"));
            Assert.False(label.ValidateNewLabelValue("a\"b"));
            Assert.False(label.ValidateNewLabelValue(""));
        }

        [Fact]
        public void FindersTellDefinesFromConstants()
        {
            LabelClass.LabelManagerClass manager = new LabelClass.LabelManagerClass();
            LabelClass define = new LabelClass { Name = "X", DefineFlag = true };
            LabelClass constant = new LabelClass { Name = "Y", DefineFlag = false };
            manager.LabelCollection.Add(define);
            manager.LabelCollection.Add(constant);
            Assert.Same(constant, manager.FindName("Y"));
            Assert.Same(define, manager.FindDefinesName("X"));
            Assert.Null(manager.FindDefinesName("Y"));
            Assert.Same(constant, manager.FindConstantsName("Y"));
            Assert.Null(manager.FindConstantsName("X"));
            Assert.Null(manager.FindName("Z"));
        }
    }
}
