/*
 * Exercises the ralderix pieces on their own in a TestWorld. It checks a save tree written through
 * OneKeyDataSaver and read back by a new tree after reopenStore, and IntArrayString's default and
 * growth rules. It also checks BigNumberAlpha parsing, arithmetic, comparison and short-form
 * printing, and TimerTask ticking and overdue deadlines after a reload. EventDispatcher, Pool and
 * ObservedValue are covered too. The save tests build the writing and the reading tree with the
 * same buildTree, so each id sits at the same place in both. The tests also rely on savers made
 * later with the same name and PrefFileData.create reading what earlier ones wrote.
 */
using System.Collections.Generic;
using ralderix;
using Xunit;

namespace IdleDefense.Tests
{
    /// <summary>
    /// The ralderix rules the game rests on: the save tree, big numbers, timers, events, pools.
    /// </summary>
    public class FrameworkTests : TestWorld
    {
        /// <summary>
        /// A save tree as GameData.newInstance builds it: children first, then key and saver.
        /// </summary>
        private static DataGroup buildTree(DataSaver pSaver)
        {
            // IntegerData 1 starts at 5 and IntArrayString 7 at a default of -1; the wiped-store
            // check later expects exactly these as what a fresh tree loads.
            DataGroup lRoot = DataGroup.create(0);
            lRoot.addData(IntegerData.create(1, 5));
            lRoot.addData(LongData.create(2));
            lRoot.addData(FloatData.create(3));
            lRoot.addData(StringData.create(4));
            lRoot.addData(BoolData.create(5));
            lRoot.addData(BigNumberData.create(6));
            lRoot.addData(IntArrayString.create(7, -1));
            DataGroup lInner = lRoot.addData(DataGroup.create(8));
            lInner.addData(IntegerData.create(1));
            lRoot.setKey("g0");
            lRoot.setDataSaver(pSaver);
            return lRoot;
        }

        [Fact]
        public void saveTree_roundTripsThroughTheStore_backupRestores_clearWipes()
        {
            // "gD" is the one key the saver stores under; later savers created with the same name
            // read what this one wrote.
            OneKeyDataSaver lSaver = OneKeyDataSaver.create("gD", PrefFileData.create());
            DataGroup lA = buildTree(lSaver);
            lA.getDataById<IntegerData>(1).setValue(-42);
            // 1L << 40 is 1,099,511,627,776, past the int range, so a long that passed through a
            // 32-bit value would not read back.
            lA.getDataById<LongData>(2).setValue(1L << 40);
            lA.getDataById<FloatData>(3).setValue(0.1f);
            // The text mixes a comma, spaces, double quotes and a non-ASCII letter, so the stored
            // form must keep separators and quotes inside a value intact.
            lA.getDataById<StringData>(4).setValue("a,b \"q\" é");
            lA.getDataById<BoolData>(5).setValue(true);
            // Thirty integer digits plus a half is more than a double holds exactly, so equality
            // after load shows no precision was lost.
            BigNumberAlpha lGold = BigNumberAlpha.Create("123456789012345678901234567890.5");
            lA.getDataById<BigNumberData>(6).setValue(lGold);
            // addValue returns the array so calls chain; the list becomes {3, -1}, and the -1,
            // though equal to the default, must still come back as an element.
            lA.getDataById<IntArrayString>(7).addValue(3).addValue(-1);
            // The nested child is keyed "g0.8.1"; it must not collide with the root's child 1.
            lA.getDataById<DataGroup>(8).getDataById<IntegerData>(1).setValue(9);
            // One save on the root writes every child, the nested group included.
            lA.save();

            // The game is closed and opened again: a new saver over the store's file.
            reopenStore();
            OneKeyDataSaver lSaver2 = OneKeyDataSaver.create("gD", PrefFileData.create());
            DataGroup lB = buildTree(lSaver2);
            // Load on the root fills every child of the newly built tree from the store.
            lB.load();
            Assert.Equal(-42, lB.getDataById<IntegerData>(1).getValue());
            Assert.Equal(1L << 40, lB.getDataById<LongData>(2).getValue());
            // 0.1f reads back equal, so the float goes through the store without rounding.
            Assert.Equal(0.1f, lB.getDataById<FloatData>(3).getValue());
            Assert.Equal("a,b \"q\" é", lB.getDataById<StringData>(4).getValue());
            Assert.True(lB.getDataById<BoolData>(5).getValue());
            Assert.Equal(lGold, lB.getDataById<BigNumberData>(6).getValue());
            Assert.Equal(new List<int> { 3, -1 }, lB.getDataById<IntArrayString>(7).listValues());
            Assert.Equal(9, lB.getDataById<DataGroup>(8).getDataById<IntegerData>(1).getValue());

            // Cloud backup and restore (RFirebaseManager / GameInit.iELoginFirebase).
            string lBackup = lSaver2.getFullDataContent();
            lB.getDataById<IntegerData>(1).setValue(7);
            lB.save();
            // The backup text is written and reloaded into the saver, then the tree loads from it,
            // so child 1 goes back from 7 to -42.
            lSaver2.saveTextContent(lBackup);
            lSaver2.loadTextContent();
            lB.load();
            Assert.Equal(-42, lB.getDataById<IntegerData>(1).getValue());

            // An incompatible save is wiped (GameInit): nothing is left and a new tree loads defaults.
            lSaver2.clearData();
            // After clearData the saver's content is the empty string, not the old text.
            Assert.Equal(string.Empty, lSaver2.getFullDataContent());
            reopenStore();
            // A new saver over the reopened store finds nothing, so each child keeps its built
            // default: 5 for child 1, zero for the big number, no elements for the array.
            DataGroup lC = buildTree(OneKeyDataSaver.create("gD", PrefFileData.create()));
            lC.load();
            Assert.Equal(5, lC.getDataById<IntegerData>(1).getValue());
            Assert.Equal(new BigNumberAlpha(), lC.getDataById<BigNumberData>(6).getValue());
            Assert.Equal(0, lC.getDataById<IntArrayString>(7).getTotalValues());
        }

        [Fact]
        public void intArray_readsDefaultOutside_growsOnWrite_loadReplacesList()
        {
            OneKeyDataSaver lSaver = OneKeyDataSaver.create("v", PrefFileData.create());
            IntArrayString lArray = IntArrayString.create(1, -1);
            lArray.setKey("v.1");
            lArray.setDataSaver(lSaver);
            // BuffData.getAttribute reads getValueAt(getIndexOf(absent id)) = getValueAt(-1).
            Assert.Equal(-1, lArray.getValueAt(-1));
            Assert.Equal(-1, lArray.getValueAt(0));
            // Writing at index 2 of an empty list fills indexes 0 and 1 with the default, giving
            // {-1, -1, 7}. Reading index 3, past the end, gives the default again without growing
            // the list.
            lArray.setValueAt(2, 7);
            Assert.Equal(new List<int> { -1, -1, 7 }, lArray.listValues());
            Assert.Equal(-1, lArray.getValueAt(3));
            lArray.save();

            IntArrayString lOther = IntArrayString.create(1, -1);
            lOther.setKey("v.1");
            lOther.setDataSaver(lSaver);
            // lOther holds four unsaved values; load replaces the whole list with the saved three
            // instead of merging, so 5, 6, 8 and 9 are gone.
            lOther.addValue(5).addValue(6).addValue(8).addValue(9);
            lOther.load();
            Assert.Equal(new List<int> { -1, -1, 7 }, lOther.listValues());

            // An emptied list (BossFight.resetBoss) saves as "" and loads back empty.
            lArray.clearValue();
            lArray.save();
            // lOther still holds three values from the earlier load, so a count of 0 shows that
            // loading an empty save clears the list.
            lOther.load();
            Assert.Equal(0, lOther.getTotalValues());
        }

        [Fact]
        public void bigNumber_parsesAndPrintsExactly()
        {
            // Each text prints back unchanged: digits past double precision, a negative fraction,
            // a fraction with a small tail, and zero.
            foreach (string lText in new[] { "123456789012345678901234567890", "-0.5", "42.000001", "0" })
            {
                Assert.Equal(lText, BigNumberAlpha.Create(lText).ToString());
            }
            // Trailing fractional zeros are dropped on print: "12.3400" becomes "12.34".
            Assert.Equal("12.34", BigNumberAlpha.Create("12.3400").ToString());
            // An empty string parses to the same value as the parameterless constructor.
            Assert.Equal(new BigNumberAlpha(), BigNumberAlpha.Create(string.Empty));
            // 1.1f has no exact binary form, yet it prints as "1.1", not as a longer expansion.
            Assert.Equal("1.1", BigNumberAlpha.Create(1.1f).ToString());
            // Division keeps exact decimals: 25 / 100 = 0.25.
            Assert.Equal("0.25", (BigNumberAlpha.Create(25) / BigNumberAlpha.OneHundred).ToString());
        }

        [Fact]
        public void bigNumber_inPlaceMethodsChangeThis_operatorsReturnNew()
        {
            BigNumberAlpha lA = BigNumberAlpha.Create(10);
            BigNumberAlpha lSum = lA + BigNumberAlpha.Create(5);
            BigNumberAlpha lProduct = lA * BigNumberAlpha.Two;
            // The operators leave lA at 10 and return new values, 15 and 20.
            Assert.Equal(BigNumberAlpha.Create(10), lA);
            Assert.Equal(BigNumberAlpha.Create(15), lSum);
            Assert.Equal(BigNumberAlpha.Create(20), lProduct);

            // CurrencyGroup.useGold subtracts in place; OfflineGoldPopup doubles in place.
            Assert.Same(lA, lA.Subtract(BigNumberAlpha.Create(4)));
            Assert.Equal(BigNumberAlpha.Create(6), lA);
            lA.Multiply(BigNumberAlpha.Two).Add(BigNumberAlpha.One);
            Assert.Equal(BigNumberAlpha.Create(13), lA);

            // The constants are new each time: changing one in place leaves the next untouched.
            BigNumberAlpha.One.Add(BigNumberAlpha.Ten);
            Assert.Equal(BigNumberAlpha.Create(1), BigNumberAlpha.One);
        }

        [Fact]
        public void bigNumber_comparesAndRaisesToPowers()
        {
            // CompareTo accepts plain numbers as well as big numbers; 5 against 5.000001 shows the
            // sixth decimal counts.
            Assert.True(BigNumberAlpha.Create(5).CompareTo(3) > 0);
            Assert.True(BigNumberAlpha.Create(5).CompareTo(BigNumberAlpha.Create("5.000001")) < 0);
            Assert.Equal(0, new BigNumberAlpha().CompareTo(0f));
            Assert.True(BigNumberAlpha.Create("-1").CompareTo(0) < 0);

            // LogicGeneral.CreateUnit_AA and the cost curves rest on Pow.
            Assert.Equal("1000000000000000", BigNumberAlpha.Ten.Pow(15).ToString());
            Assert.Equal("3.375", BigNumberAlpha.Create(1.5f).Pow(3).ToString());
            Assert.Equal(BigNumberAlpha.One, BigNumberAlpha.Create(7).Pow(0));
        }

        [Fact]
        public void bigNumber_kkkStringFollowsFormatUnit()
        {
            // K, M, B, T, then AA at 16 digits, BB at 19, AAA at 94; the fraction is dropped.
            string[,] lCases =
            {
                { "999.9", "999" }, { "1234", "1.23K" }, { "123456", "123K" }, { "1234567", "1.23M" },
                { "12345678901234", "12.3T" }, { "1" + new string('0', 15), "1.00AA" },
                { "1" + new string('0', 19), "10.0BB" }, { "1" + new string('0', 93), "1.00AAA" }
            };
            // Each value goes through GetKKKString and through formatUnit on its printed text, and
            // both must give the same short form. For example, "1234567" is 1.234567 million and
            // prints "1.23M" with three significant digits. "999.9" stays below K and just loses
            // its fraction.
            for (int i = 0; i < lCases.GetLength(0); i++)
            {
                BigNumberAlpha lValue = BigNumberAlpha.Create(lCases[i, 0]);
                Assert.Equal(lCases[i, 1], lValue.GetKKKString());
                Assert.Equal(lCases[i, 1], LogicGeneral.formatUnit(lValue.ToString()));
            }
        }

        [Fact]
        public void timerTask_finishesOnTick_overdueDeadlineFiresAfterLoad()
        {
            RGame.newInstance();
            TimerTask lTask = TimerTask.createTask(1);
            List<long> lFinished = new List<long>();
            lTask.setTaskFinishListener((pTask, pRemain) => lFinished.Add(pRemain));
            // After 5 frames the remainder is 99 or 100, depending on how much time those frames
            // cover.
            lTask.start(100);
            step(5);
            Assert.True(lTask.isRunning());
            Assert.InRange(lTask.getRemainSeconds(), 99L, 100L);
            Assert.Empty(lFinished);
            // Restarting with 0 makes the next frame finish the task; the listener is called once
            // with 0 remaining.
            lTask.start(0);
            step();
            Assert.False(lTask.isRunning());
            Assert.Equal(0L, lTask.getRemainSeconds());
            Assert.Single(lFinished);

            // A running timer is saved (power-up stacked: start then addTimeSeconds), and the game
            // stays closed past its deadline; PlayTrackingGroup's daily timer reads the overdue
            // seconds to skip days.
            OneKeyDataSaver lSaver = OneKeyDataSaver.create("t", PrefFileData.create());
            DataGroup lOld = DataGroup.create(0);
            TimerTask lSaved = lOld.addData(new TimerTask(1, new TimerTaskManager()));
            TimerTask lIdle = lOld.addData(new TimerTask(2, new TimerTaskManager()));
            lOld.setKey("t");
            lOld.setDataSaver(lSaver);
            lSaved.start(60);
            // 60 seconds less 150 leaves the deadline 90 seconds in the past when it is saved.
            lSaved.addTimeSeconds(-150);
            lIdle.start(10);
            // lIdle is saved as finished. After load it stays stopped and never calls its
            // listener, which is why only one call arrives.
            lIdle.markFinished();
            lOld.save();

            // The game closes; the next run reads the store again and starts a new RGame.
            UnityEngine.EngineLoop.Reset();
            RGame.newInstance();
            DataGroup lNew = DataGroup.create(0);
            TimerTask lLoaded = lNew.addData(TimerTask.createTask(1));
            TimerTask lLoadedIdle = lNew.addData(TimerTask.createTask(2));
            lNew.setKey("t");
            lNew.setDataSaver(OneKeyDataSaver.create("t", PrefFileData.create()));
            lFinished.Clear();
            // Listeners are set before load, so they are in place when the loaded overdue task
            // finishes.
            lLoaded.setTaskFinishListener((pTask, pRemain) => lFinished.Add(pRemain));
            lLoadedIdle.setTaskFinishListener((pTask, pRemain) => lFinished.Add(pRemain));
            lNew.load();
            Assert.True(lLoaded.isRunning());
            Assert.False(lLoadedIdle.isRunning());
            step();
            Assert.Single(lFinished);
            // A negative remainder is the seconds overdue: -90, or -91 if a second passed while
            // the frames ran.
            Assert.InRange(lFinished[0], -91L, -90L);
            Assert.False(lLoaded.isRunning());
        }

        [Fact]
        public void eventDispatcher_callsListenersOfExactType_untilRemoved()
        {
            EventDispatcher lDispatcher = new EventDispatcher();
            List<string> lCalls = new List<string>();
            // Kept in a variable so removeListener gets this same delegate.
            EventDispatcher.EventDelegate<WorldChangedEvent> lFirst = pEvent => lCalls.Add("world1");
            lDispatcher.addListener(lFirst);
            // Listeners of one event type run in the order added; the PrestigeEvent listener is
            // not called for a WorldChangedEvent.
            lDispatcher.addListener<WorldChangedEvent>(pEvent => lCalls.Add("world2"));
            lDispatcher.addListener<PrestigeEvent>(pEvent => lCalls.Add("prestige"));
            lDispatcher.raise(new WorldChangedEvent());
            Assert.Equal(new List<string> { "world1", "world2" }, lCalls);

            lCalls.Clear();
            lDispatcher.removeListener(lFirst);
            // A second removal changes nothing; world2 and prestige still run afterwards.
            lDispatcher.removeListener(lFirst);
            lDispatcher.raise(new WorldChangedEvent());
            lDispatcher.raise(new PrestigeEvent());
            Assert.Equal(new List<string> { "world2", "prestige" }, lCalls);
        }

        [Fact]
        public void pool_reusesFreedItems_refusesForeignOnes()
        {
            int lObtained = 0;
            int lFreed = 0;
            Pool<object> lPool = Pool<object>.create(pPool => new object())
                .setOnObtainListener((pPool, pItem) => lObtained++)
                .setOnFreeListener((pPool, pItem) => lFreed++);
            // An empty pool calls the factory on each obtain, so the two objects differ.
            object lA = lPool.obtain();
            object lB = lPool.obtain();
            Assert.NotSame(lA, lB);
            // free returns true only for an object this pool handed out and has not yet taken
            // back; freeing lA again, or a stranger, returns false.
            Assert.True(lPool.free(lA));
            // EquipCharacterView.freeAnim asks every pool in turn: only the owner takes it back.
            Assert.False(lPool.free(lA));
            Assert.False(lPool.free(new object()));
            // The one freed object is cached, and the next obtain hands that same object back
            // instead of calling the factory.
            Assert.Equal(1, lPool.getCacheTotal());
            Assert.Same(lA, lPool.obtain());
            // freeAll returns every alive item to the cache, so it holds 2. The listeners count 3
            // obtains (lA, lB, lA) and 3 frees (lA, then both).
            lPool.freeAll();
            Assert.Empty(lPool.getAlives());
            Assert.Equal(2, lPool.getCacheTotal());
            Assert.Equal(3, lObtained);
            Assert.Equal(3, lFreed);
        }

        [Fact]
        public void observedValue_notifiesOnlyOnChange()
        {
            int lCalls = 0;
            ObservedValue<int> lValue = new ObservedValue<int>(3);
            lValue.onValueChange = () => lCalls++;
            // Setting the same value 3 does not call onValueChange; changing it to 4 calls it
            // once.
            lValue.Value = 3;
            lValue.Value = 4;
            Assert.Equal(1, lCalls);
            Assert.Equal(4, lValue.Value);
        }
    }
}
