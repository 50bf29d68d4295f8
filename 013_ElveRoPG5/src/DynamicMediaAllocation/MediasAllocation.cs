/*
 * Holds a media address allocation parsed from a string of 22 semicolon-separated fields, where
 * each field is paired with the same position in a default string. Parse builds MediaAllocation,
 * IntValueDescription and BoolValueDescription members from fixed field positions. It then applies
 * fixed limits and returns null if the field count or the key members fail. After parsing,
 * CheckMediasDependences reports the first conflict it finds between areas, and CheckMediasRange
 * confirms that the text and data block areas hold valid current values. ToString writes the
 * members back in parse order, joined by semicolons.
 */
using System;
using System.Diagnostics;

namespace ElveRo.PG5.DynamicMediaAllocation
{
    public class MediasAllocation
    {
        /// <summary>
        /// Built from fields 0 and 1.
        /// </summary>
        private MediaAllocation registers;

        /// <summary>
        /// Built from fields 2 and 3; Parse sets ValueNotInRange to 4000.
        /// </summary>
        private MediaAllocation texts;

        /// <summary>
        /// Built from fields 4 and 5; Parse sets ValueNotInRange to 4000.
        /// </summary>
        private MediaAllocation dataBlocks;

        /// <summary>
        /// Built from fields 6 and 7; Parse sets ValueNotInRange to 4000.
        /// </summary>
        private MediaAllocation ramTexts;

        /// <summary>
        /// Built from fields 8 and 9; Parse sets ValueNotInRange to 4000.
        /// </summary>
        private MediaAllocation ramDataBlocks;

        /// <summary>
        /// lastTimer comes from field 10, timerTimebase from field 11 and timers from fields 12 and
        /// 13. Parse overwrites the timebase range with the global minimum and maximum.
        /// </summary>
        private IntValueDescription lastTimer;             // Last timer available.
        private IntValueDescription timerTimebase;         // Timebase of timers.
        private MediaAllocation timers;                    // Timers addresses.

        /// <summary>
        /// Built from fields 14 and 15; CheckMediasDependences requires it to start above
        /// lastTimer.
        /// </summary>
        private MediaAllocation counters;                  // Counters addresses.

        /// <summary>
        /// hasVolatileFlags comes from field 16 and lastVolatileFlags from field 17. The two flag
        /// checks in CheckMediasDependences run only when hasVolatileFlags is true.
        /// </summary>
        private BoolValueDescription hasVolatileFlags;     // Has or not volatile flags.
        private IntValueDescription lastVolatileFlags;     // Last volatile flag.

        /// <summary>
        /// volatileFlags comes from fields 18 and 19, nonVolatileFlags from fields 20 and 21.
        /// </summary>
        private MediaAllocation volatileFlags;             // Volatile flags addresses.
        private MediaAllocation nonVolatileFlags;          // Non volatile flags addresses.

        /// <summary>
        /// Leaves every member null; the members are filled only by Parse.
        /// </summary>
        public MediasAllocation()
        {
        }

        /// <summary>
        /// Uses the string as its own default, so each field's fallback is the same text.
        /// </summary>
        static public MediasAllocation Parse(string sMediaAllocation)
        {
            return MediasAllocation.Parse(sMediaAllocation, sMediaAllocation);
        }

        /// <summary>
        /// Field i of sMediaAllocation is always parsed together with field i of
        /// sDefaultMediaAllocation, so both strings must use the same 22-field layout.
        /// </summary>
        static public MediasAllocation Parse(string sMediaAllocation, string sDefaultMediaAllocation)
        {
            string[] sMediaAllocationArray = sMediaAllocation.Split(';');
            string[] sDefaultMediaAllocationArray = sDefaultMediaAllocation.Split(';');
            // Both strings must split into exactly 22 parts. For example, "a;b" splits into 2
            // parts and the method returns null. If both strings are wrong, only the warning for
            // the first one is traced.
            if ((sMediaAllocationArray.Length != 22) ||
                (sDefaultMediaAllocationArray.Length != 22))
            {
                if (sMediaAllocationArray.Length != 22)
                {
                    Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning,
                                      String.Format("Warning : media allocation ini string  expressions not valid ('{0}').", sMediaAllocation));
                }
                else
                {
                    Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning,
                                      String.Format("Warning : default media allocation ini string  expressions not valid ('{0}').", sDefaultMediaAllocation));
                }
                return null;
            }

            MediasAllocation newMediasAllocation = new MediasAllocation();

            // Each area takes two consecutive fields, here 0 and 1, from the current string and
            // the same two fields from the default string.
            newMediasAllocation.registers = MediaAllocation.Parse(sMediaAllocationArray[0], sMediaAllocationArray[1],
                                                                  sDefaultMediaAllocationArray[0], sDefaultMediaAllocationArray[1]);
            newMediasAllocation.texts = MediaAllocation.Parse(sMediaAllocationArray[2], sMediaAllocationArray[3],
                                                              sDefaultMediaAllocationArray[2], sDefaultMediaAllocationArray[3]);
            newMediasAllocation.dataBlocks = MediaAllocation.Parse(sMediaAllocationArray[4], sMediaAllocationArray[5],
                                                                   sDefaultMediaAllocationArray[4], sDefaultMediaAllocationArray[5]);
            newMediasAllocation.ramTexts = MediaAllocation.Parse(sMediaAllocationArray[6], sMediaAllocationArray[7],
                                                                   sDefaultMediaAllocationArray[6], sDefaultMediaAllocationArray[7]);
            newMediasAllocation.ramDataBlocks = MediaAllocation.Parse(sMediaAllocationArray[8], sMediaAllocationArray[9],
                                                                   sDefaultMediaAllocationArray[8], sDefaultMediaAllocationArray[9]);

            // Single values take one field each, again with the default field at the same index.
            newMediasAllocation.lastTimer = IntValueDescription.Parse(sMediaAllocationArray[10], sDefaultMediaAllocationArray[10]);
            newMediasAllocation.timerTimebase = IntValueDescription.Parse(sMediaAllocationArray[11], sDefaultMediaAllocationArray[11]);
            newMediasAllocation.timers = MediaAllocation.Parse(sMediaAllocationArray[12], sMediaAllocationArray[13],
                                                               sDefaultMediaAllocationArray[12], sDefaultMediaAllocationArray[13]);
            newMediasAllocation.counters = MediaAllocation.Parse(sMediaAllocationArray[14], sMediaAllocationArray[15],
                                                                 sDefaultMediaAllocationArray[14], sDefaultMediaAllocationArray[15]);
            newMediasAllocation.hasVolatileFlags = BoolValueDescription.Parse(sMediaAllocationArray[16], sDefaultMediaAllocationArray[16]);
            newMediasAllocation.lastVolatileFlags = IntValueDescription.Parse(sMediaAllocationArray[17], sDefaultMediaAllocationArray[17]);
            newMediasAllocation.volatileFlags = MediaAllocation.Parse(sMediaAllocationArray[18], sMediaAllocationArray[19],
                                                                      sDefaultMediaAllocationArray[18], sDefaultMediaAllocationArray[19]);
            newMediasAllocation.nonVolatileFlags = MediaAllocation.Parse(sMediaAllocationArray[20], sMediaAllocationArray[21],
                                                                         sDefaultMediaAllocationArray[20], sDefaultMediaAllocationArray[21]);
            // Only these five members are tested for null. The test must come before the
            // assignments below, which dereference the same five members.
            if ((newMediasAllocation.timerTimebase == null) ||
                (newMediasAllocation.texts == null) ||
                (newMediasAllocation.dataBlocks == null) ||
                (newMediasAllocation.ramTexts == null) ||
                (newMediasAllocation.ramDataBlocks == null))
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning,
                                  String.Format("Warning : media allocation ini string  expressions not valid ('{0}').", sMediaAllocation));
                return null;
            }
            // Replaces whatever range was parsed for the timebase with the fixed global bounds.
            newMediasAllocation.timerTimebase.Range.FirstValue = MA_Global.iTIMERTIMEBASE_MIN;
            newMediasAllocation.timerTimebase.Range.LastValue = MA_Global.iTIMERTIMEBASE_MAX;
            // All four block areas get the same out-of-range value, 4000.
            newMediasAllocation.texts.ValueNotInRange = 4000;
            newMediasAllocation.dataBlocks.ValueNotInRange = 4000;
            newMediasAllocation.ramTexts.ValueNotInRange = 4000;
            newMediasAllocation.ramDataBlocks.ValueNotInRange = 4000;

            return newMediasAllocation;
        }

        /// <summary>
        /// Emits the members in the order Parse reads them. Every member is dereferenced, so this
        /// needs an instance whose members are all set.
        /// </summary>
        public override string ToString()
        {
            return registers.ToString() + ";" +
                   texts.ToString() + ";" +
                   dataBlocks.ToString() + ";" +
                   RAMTexts.ToString() + ";" +
                   ramDataBlocks.ToString() + ";" +
                   lastTimer.ToString() + ";" +
                   timerTimebase.ToString() + ";" +
                   timers.ToString() + ";" +
                   counters.ToString() + ";" +
                   hasVolatileFlags.ToString() + ";" +
                   lastVolatileFlags.ToString() + ";" +
                   volatileFlags.ToString() + ";" +
                   nonVolatileFlags.ToString();
        }

        /// <summary>
        /// The tests run in a fixed order and return at the first conflict, so each call reports at
        /// most one problem. For example, an overlap between data blocks and texts is reported even
        /// if the timers are also wrong.
        /// </summary>
        public MediasValidationResults CheckMediasDependences()
        {
            if (dataBlocks.Overlapp(texts))
            {
                return MediasValidationResults.DBsOverlappTexts;
            }
            if (ramTexts.Overlapp(texts))
            {
                return MediasValidationResults.RAMTextsOverlappTexts;
            }
            if (ramDataBlocks.Overlapp(texts))
            {
                return MediasValidationResults.RAMDBsOverlappTexts;
            }
            if (ramTexts.Overlapp(dataBlocks))
            {
                return MediasValidationResults.RAMTextsOverlappDBs;
            }
            if (ramDataBlocks.Overlapp(dataBlocks))
            {
                return MediasValidationResults.RAMDBsOverlappDBs;
            }
            if (ramDataBlocks.Overlapp(ramTexts))
            {
                return MediasValidationResults.RAMDBsOverlappRAMTexts;
            }
            // Timers must end at or below lastTimer. With lastTimer 31, timers ending at 31 pass
            // and timers ending at 32 fail.
            if (timers.Values.LastValue > lastTimer.Value)
            {
                return MediasValidationResults.TimersOverlappLastTimer;
            }
            // Counters must start strictly above lastTimer. With lastTimer 31, counters starting
            // at 31 fail and counters starting at 32 pass.
            if (counters.Values.FirstValue <= lastTimer.Value)
            {
                return MediasValidationResults.CountersOverlappLastTimer;
            }
            // When volatile flags are disabled, neither flag area is compared with
            // lastVolatileFlags.
            if (hasVolatileFlags.Value)
            {
                // Uses the same boundary rule as timers and counters. Volatile flags may end at
                // lastVolatileFlags, and non-volatile flags must start above it.
                if (volatileFlags.Values.LastValue > lastVolatileFlags.Value)
                {
                    return MediasValidationResults.VolatileFlagsOverlappLastVolatileFlag;
                }
                if (nonVolatileFlags.Values.FirstValue <= lastVolatileFlags.Value)
                {
                    return MediasValidationResults.NonVolatileFlagsOVerlappLastVolatileFlag;
                }
            }


            return MediasValidationResults.Medias_Ok;
        }

        /// <summary>
        /// Checks only the four block areas; registers, timers, counters and flags are not tested.
        /// The &amp;&amp; chain stops at the first area that is not ValuesValid.
        /// </summary>
        public bool CheckMediasRange()
        {
            return (texts.IsCurrentValid() == ValidationResult.ValuesValid)
                   && (dataBlocks.IsCurrentValid() == ValidationResult.ValuesValid)
                   && (ramTexts.IsCurrentValid() == ValidationResult.ValuesValid)
                   && (ramDataBlocks.IsCurrentValid() == ValidationResult.ValuesValid);
        }

        public MediaAllocation Registers { get { return registers; } }
        public MediaAllocation Texts { get { return texts; } }
        public MediaAllocation DataBlocks { get { return dataBlocks; } }
        public MediaAllocation RAMTexts { get { return ramTexts; } }
        public MediaAllocation RAMDataBlocks { get { return ramDataBlocks; } }
        public MediaAllocation Timers { get { return timers; } }
        public MediaAllocation Counters { get { return counters; } }
        public MediaAllocation VolatileFlags { get { return volatileFlags; } }
        /// <summary>
        /// Exposes the nonVolatileFlags member.
        /// </summary>
        public MediaAllocation Flags { get { return nonVolatileFlags; } }
        public IntValueDescription LastTimer { get { return lastTimer; } }
        public IntValueDescription TimerTimebase { get { return timerTimebase; } }
        public IntValueDescription LastVolatileFlag { get { return lastVolatileFlags; } }
        public BoolValueDescription HasVolatileFlags { get { return hasVolatileFlags; } }
    }
}
