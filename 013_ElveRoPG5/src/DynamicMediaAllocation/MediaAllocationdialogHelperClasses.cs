/*
 * Holds named settings read from name=value text: IntValueDescription and BoolValueDescription
 * each wrap one named value, and MediaAllocation wraps a named pair of first/last numbers stored
 * in a Range. Each type's static Parse splits a current expression and a default expression at the
 * first '=', builds the object from the current one, then calls UpdateDefault, which applies the
 * default only when its name matches exactly. A missing '=' makes Parse return null, and a number
 * that int.Parse rejects is traced as a warning and left at 0 instead of throwing. ToString writes
 * the values back in name=value form.
 */
using System;

using System.Diagnostics;                                       // used for the debug trace support
using System.Drawing;

using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.DynamicMediaAllocation
{
    #region Range

    /// <summary>
    /// Inclusive pair of integers, used both for a span of values and for allowed bounds; nothing
    /// here enforces FirstValue &lt;= LastValue.
    /// </summary>
    public class Range
    {
        public Range(int iFirstValue, int iLastValue)
        {
            iFirst = iFirstValue;
            iLast = iLastValue;
        }
        /// <summary>
        /// Each half is parsed on its own, so one bad string leaves only that field at 0 while the
        /// other is still set; e.g. ("5", "x") gives [5, 0].
        /// </summary>
        public Range(string sFirstValue, string sLastValue)
        {
            try
            { iFirst = int.Parse(sFirstValue); }
            catch (Exception e)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : unable to parse first value '{0}' ({1}).", sFirstValue, e.Message));
            }

            try
            { iLast = int.Parse(sLastValue); }
            catch (Exception e)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : unable to parse last value '{0}' ({1}).", sLastValue, e.Message));
            }
        }

        public int FirstValue
        {
            get { return iFirst; }
            set { iFirst = value; }
        }
        public int LastValue
        {
            get { return iLast; }
            set { iLast = value; }
        }
        private int iFirst;
        private int iLast;
    }
    #endregion


    #region Displayed Values

    /// <summary>
    /// Named integer whose Range both constructors fix at 0..int.MaxValue; DefaultValue stays 0
    /// until UpdateDefault receives the matching name.
    /// </summary>
    public class IntValueDescription
    {
        public IntValueDescription(string sName, int iValue)
        {
            this.sName = sName;
            this.iValue = iValue;
            range = new Range(0, int.MaxValue);
        }

        public IntValueDescription(string sName, string sValue)
        {
            this.sName = sName;
            // If sValue is not an integer the warning is traced and Value keeps 0, so the object
            // is still usable.
            try
            { iValue = int.Parse(sValue); }
            catch (Exception e)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : error in parsing integer value {0} ('{1}).", sValue, e.Message));
            }
            range = new Range(0, int.MaxValue);
        }

        public int Value
        {
            get { return iValue; }
            set { iValue = value; }
        }

        public int DefaultValue
        {
            get { return iDefaultValue; }
        }

        public Range Range
        {
            get { return range; }
        }

        /// <summary>
        /// The name check is an exact, case-sensitive match; a default for another name is ignored
        /// without a trace, while a matching name with bad text keeps the previous default.
        /// </summary>
        public void UpdateDefault(string sName, string sDefaultValue)
        {
            if (this.sName != sName)
                return;
            try
            { iDefaultValue = int.Parse(sDefaultValue); }
            catch (Exception e)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : Integer default value not valid ('{0} : '{1}' Message: {2}).", sName, sDefaultValue, e.Message));
            }
        }
        /// <summary>
        /// Checks only the bounds of Range and reports through the first-value results; with the
        /// bounds the constructors set, only negative numbers fail.
        /// </summary>
        public ValidationResult IsValid(int iValue)
        {
            if (iValue < range.FirstValue)
                return ValidationResult.FirstValueUnderRange;
            if (iValue > range.LastValue)
                return ValidationResult.FirstValueOverRange;
            return ValidationResult.ValuesValid;
        }

        public override string ToString()
        {
            return sName + "=" + iValue.ToString();
        }

        /// <summary>
        /// Splits at the first '=' only, so "a=5" gives name "a" and value 5, while "a=b=c" gives
        /// name "a" and the unparsable value "b=c", which ends as 0.
        /// </summary>
        public static IntValueDescription Parse(string sIntExpression, string sIntDefaultExpression)
        {
            string[] s = sIntExpression.Split(new char[] { '=' }, 2);
            if (s.Length != 2)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : Integer expression not valid ({0}).", sIntExpression));
                return null;
            }
            IntValueDescription ivd = new IntValueDescription(s[0], s[1]);
            string[] sDef = sIntDefaultExpression.Split(new char[] { '=' }, 2); 
            // A default without '=' is only traced at info level; the object is still returned
            // with DefaultValue 0.
            if (sDef.Length != 2)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceInfo, string.Format("Info : Default integer default expression not valid ({0}).", sIntDefaultExpression));
            }
            else
                ivd.UpdateDefault(sDef[0], sDef[1]);

            return ivd;
        }


        private string sName;
        private int iValue;
        private int iDefaultValue;
        private Range range;
    }

    /// <summary>
    /// Named boolean; unlike the integer class it has no range, and its Parse ignores a malformed
    /// default without tracing.
    /// </summary>
    public class BoolValueDescription
    {
        public BoolValueDescription(string sName, string sValue)
        {
            this.sName = sName;
            bValue = GetBoolValueFromString(sValue);
        }
        public BoolValueDescription(string sName, bool bValue)
        {
            this.sName = sName;
            this.bValue = bValue;
        }

        public bool Value
        {
            get { return bValue; }
            set { bValue = value; }
        }

        /// <summary>
        /// The explicit cast reads Value, so casting a null reference throws.
        /// </summary>
        public static explicit operator bool(BoolValueDescription description)
        {
            return description.Value;
        }

        public bool DefaultValue
        {
            get { return bDefaultValue; }
        }

        public void UpdateDefault(string sName, string sDefaultValue)
        {
            if (this.sName != sName)
                return;
            bDefaultValue = GetBoolValueFromString(sDefaultValue);
        }
        /// <summary>
        /// Writes 1 or 0, which GetBoolValueFromString reads back as the same value, so the output
        /// can be parsed again.
        /// </summary>
        public override string ToString()
        {
            return sName + "=" + ((bValue) ? "1" : "0");
        }

        /// <summary>
        /// Only "1" and three casings of "true" count as true; any other text, such as "yes", "TRUE
        /// " with a trailing space, or null, gives false.
        /// </summary>
        private static bool GetBoolValueFromString(string sBoolValue)
        {
            if (sBoolValue == "1" || sBoolValue == "TRUE" || sBoolValue == "true" || sBoolValue == "True")
                return true;
            return false;
        }

        public static BoolValueDescription Parse(string sBoolExpression, string sBoolDefaultExpression)
        {
            string[] s = sBoolExpression.Split(new char[] { '=' }, 2);
            if (s.Length != 2)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : boolean expression not valid ('{0}').", sBoolExpression));
                return null;
            }
            BoolValueDescription bvd = new BoolValueDescription(s[0], s[1]);

            string[] sDef = sBoolDefaultExpression.Split(new char[] { '=' }, 2);
            if (sDef.Length == 2)
                bvd.UpdateDefault(sDef[0], sDef[1]);

            return bvd;
        }

        private string sName;
        private bool bValue;
        private bool bDefaultValue;
    }
    /// <summary>
    /// Named pair of first/last numbers: values holds the current span, range the allowed bounds
    /// (0..int.MaxValue at construction), defaultValues starts at [0, 0], and Used and
    /// ValueNotInRange both start at -1.
    /// </summary>
    public class MediaAllocation
    {
        public MediaAllocation(string sFirst, int iFirst, string sLast, int iLast)
        {
            this.sFirst = sFirst;
            this.sLast = sLast;
            values = new Range(iFirst, iLast);
            range = new Range(0, int.MaxValue);
            defaultValues = new Range(0, 0);
            iUsed = -1;
            iNotAllowedValue = -1;
        }
        public MediaAllocation(string sFirst, string sFirstValue, string sLast, string sLastValue)
        {
            this.sFirst = sFirst;
            this.sLast = sLast;
            values = new Range(sFirstValue, sLastValue);
            range = new Range(0, int.MaxValue);
            defaultValues = new Range(0, 0);
            iUsed = -1;
            iNotAllowedValue = -1;
        }

        public Range Values
        {
            get { return values; }
            set { values = value; }
        }

        public int Used
        {
            get { return iUsed; }
            set { iUsed = value; }
        }

        public Range DefaultValues
        {
            get { return defaultValues; }
        }

        public Range Range
        {
            get { return range; }
        }

        public int ValueNotInRange
        {
            get { return iNotAllowedValue; }
            set { iNotAllowedValue = value; }
        }

        /// <summary>
        /// Both names must equal those given at construction, case-sensitive, or the defaults stay
        /// unchanged. Each default number is parsed separately, so one bad value leaves only that
        /// side as it was.
        /// </summary>
        public void UpdateDefault(string sFirst, string sFirstValue, string sLast, string sLastValue)
        {
            if (this.sFirst != sFirst || this.sLast != sLast)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : First or last default name not identical to the defined names ('{0}' or '{1}).", sFirst, sLast));
                return;
            }
            try
            { defaultValues.FirstValue = int.Parse(sFirstValue); }
            catch (Exception)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : Unable to parse first default value ('{0}' or '{1}).", sFirst, sFirstValue));
            }
            try
            { defaultValues.LastValue = int.Parse(sLastValue); }
            catch (Exception)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : Unable to parse last default value ('{0}' or '{1}).", sLast, sLastValue));
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: first bound, last bound,
        /// ordering, then the not-allowed value. E.g. with bounds 0..100, (120, 5) reports
        /// FirstValueOverRange rather than LastValueLowerFirstValue.
        /// </summary>
        public ValidationResult IsValid(int iFirst, int iLast)
        {
            if (iFirst < range.FirstValue)
                return ValidationResult.FirstValueUnderRange;
            if (iFirst > range.LastValue)
                return ValidationResult.FirstValueOverRange;

            if (iLast < range.FirstValue)
                return ValidationResult.LastValueUnderRange;
            if (iLast > range.LastValue)
                return ValidationResult.LastValueOverRange;

            if (iFirst > iLast)
                return ValidationResult.LastValueLowerFirstValue;

            // The not-allowed value counts only when strictly above first and at most last: with
            // 10 not allowed, [10, 20] passes but [5, 10] fails. The starting -1 cannot trip this
            // while range begins at 0, because a first value below -1 already failed the lower
            // bound.
            if (iNotAllowedValue > iFirst && iNotAllowedValue <= iLast)
                return ValidationResult.RangeContainsNotAllowedValue;

            return ValidationResult.ValuesValid;
        }

        /// <summary>
        /// Same checks in the same order as IsValid, applied to the stored Values instead of
        /// arguments.
        /// </summary>
        public ValidationResult IsCurrentValid()
        {
            if (Values.FirstValue < range.FirstValue)
                return ValidationResult.FirstValueUnderRange;
            if (values.FirstValue > range.LastValue)
                return ValidationResult.FirstValueOverRange;

            if (values.LastValue < range.FirstValue)
                return ValidationResult.LastValueUnderRange;
            if (values.LastValue > range.LastValue)
                return ValidationResult.LastValueOverRange;

            if (values.FirstValue > values.LastValue)
                return ValidationResult.LastValueLowerFirstValue;

            if (iNotAllowedValue > values.FirstValue && iNotAllowedValue <= values.LastValue)
                return ValidationResult.RangeContainsNotAllowedValue;

            return ValidationResult.ValuesValid;
        }

        /// <summary>
        /// Each span becomes a one-unit-high rectangle starting at FirstValue with width last -
        /// first + 1, so its right edge is exclusive and inclusive spans map exactly: [1, 20] and
        /// [21, 30] only touch at x = 21 and do not intersect, while [1, 20] and [20, 30] do.
        /// </summary>
        public bool Overlapp(MediaAllocation media)
        {
            Rectangle r1 = new Rectangle(values.FirstValue, 0, values.LastValue - values.FirstValue + 1, 1);			// overlapping is occuring between [ 1, 20 ] and [ 15, 25 ]
            Rectangle r2 = new Rectangle(media.values.FirstValue, 0, media.values.LastValue - media.values.FirstValue + 1, 1);
            return r1.IntersectsWith(r2);
        }

        /// <summary>
        /// True only when the whole span lies above iValue; for an ordered span this reduces to
        /// FirstValue &gt; iValue.
        /// </summary>
        public bool GreatherThan(int iValue)
        {
            return values.FirstValue > iValue && values.LastValue > iValue;
        }

        /// <summary>
        /// True only when the whole span lies at or below iValue; e.g. [5, 8] with 8 is true, with
        /// 7 false. It is not the negation of GreatherThan: [5, 10] with 7 satisfies neither.
        /// </summary>
        public bool LowerThanOrEqual(int iValue)
        {
            return values.FirstValue <= iValue && !(values.LastValue > iValue);
        }

        /// <summary>
        /// Both halves are joined with ';', while Parse takes the first and last expressions as
        /// separate strings, so this text must be split at ';' before it can be parsed again.
        /// </summary>
        public override string ToString()
        {
            return sFirst + "=" + values.FirstValue.ToString() + ";" + sLast + "=" + values.LastValue.ToString() ;
        }


        /// <summary>
        /// Either current expression lacking '=' makes the whole result null; a malformed default
        /// pair is traced and leaves the defaults at [0, 0].
        /// </summary>
        public static MediaAllocation Parse(string sFirstExpression, string sLastExpression, string sDefaultFirstExpression, string sDefaultLastExpression)
        {
            string[] sFirst = sFirstExpression.Split(new char[] { '=' }, 2);
            string[] sLast = sLastExpression.Split(new char[] { '=' }, 2);
            if (sFirst.Length != 2 || sLast.Length != 2)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Warning : media allocation expressions not valid ('{0} - {1}').", sFirstExpression, sLastExpression));
                return null;
            }
            // The string constructor parses the numbers through Range, so a bad number becomes 0
            // with a warning rather than rejecting the allocation.
            MediaAllocation ma = new MediaAllocation(sFirst[0], sFirst[1], sLast[0], sLast[1]);

            string[] sFirstDef = sDefaultFirstExpression.Split(new char[] { '=' }, 2);
            string[] sLastDef = sDefaultLastExpression.Split(new char[] { '=' }, 2);
            if (sFirstDef.Length != 2 || sLastDef.Length != 2)
            {
                Trace.WriteLineIf(MA_Global.MediaAllocSwitch.TraceWarning, string.Format("Info : default media allocation expressions not valid ('{0} - {1}').", sDefaultFirstExpression, sDefaultLastExpression));
            }
            else
                ma.UpdateDefault(sFirstDef[0], sFirstDef[1], sLastDef[0], sLastDef[1]);

            return ma;
        }

        // first element
        private string sFirst;

        // last element
        private string sLast;

        private Range values;
        private Range range;
        private Range defaultValues;
        /// <summary>
        /// Starts at -1; only the Used property reads or writes it in this class.
        /// </summary>
        private int iUsed;
        /// <summary>
        /// Starts at -1; IsValid and IsCurrentValid reject a span that contains it, as traced
        /// there.
        /// </summary>
        private int iNotAllowedValue;
    }
    #endregion

}
