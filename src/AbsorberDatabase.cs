/*
 * Loads absorber entries from a text file using a line-by-line state machine. A record is a line
 * with a number, whitespace and a description, then a line of coefficients, then a whitespace-only
 * line. ReadState tracks which of these the next line should be. When a line does not fit, or a
 * record fails to parse, the state waits for the next whitespace-only line, so only that record is
 * skipped. The whole file is read in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace EldaVan
{
    internal class AbsorberDatabase
    {
        /// <summary>
        /// Number of coefficients kept per entry. Missing values stay 0, and values after the
        /// eighth on a line are ignored.
        /// </summary>
        private const int NumberOfCoefficients = 8;

        private List<AbsorberDatabaseEntry> _database;

        internal List<AbsorberDatabaseEntry> Database
        {
            get { return _database; }
            set { _database = value; }
        }

        public AbsorberDatabase(string path)
        {
            Database = new List<AbsorberDatabaseEntry>();
            using (StreamReader sr = new StreamReader(path))
            {
                String line;
                ReadState readState = new ReadState();
                int entryNumber = 0;
                string entryDescription = null;
                while ((line = sr.ReadLine()) != null)
                {
                    Match matcher;

                    switch (readState.WhichLine)
                    {
                        case EWhichLine.Default:

                            // Needs digits, then at least one whitespace character: "12 Carpet"
                            // gives 12 and "Carpet". "12Carpet" or a blank line fails and jams the
                            // state. Trailing spaces stay in the description because (.*) is
                            // greedy.
                            matcher = Regex.Match(line, @"^\s*([0-9]+)\s(.*)\s*$", RegexOptions.IgnoreCase);
                            if (matcher.Success)
                            {
                                // The digits always match, so parsing fails only when the number
                                // overflows an int. The coefficient line is still consumed, and
                                // the record is then dropped.
                                if (!Int32.TryParse(matcher.Groups[1].Value, out entryNumber))
                                    readState.EntryFailed_NeedsReset = true;
                                entryDescription = matcher.Groups[2].Value;
                                readState.Increment();
                            }
                            else
                                readState.Jammed();

                            break;

                        case EWhichLine.DescriptionLineRead:
                            float[] absorptionCoefficients = new float[NumberOfCoefficients];
                            bool success = true;
                            int i = 0;
                            // A blank line here yields no tokens, so an entry with all-zero
                            // coefficients is added.
                            String[] coefficients = line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var abscoef in coefficients)
                            {
                                float absorptionCoefficient;

                                // Parsed with the current culture's number format. Any bad token
                                // rejects the whole record.
                                if (!float.TryParse(abscoef.Trim(), out absorptionCoefficient))
                                {
                                    success = false;
                                    break;
                                }
                                absorptionCoefficients[i] = absorptionCoefficient;
                                i++;

                                if (i >= absorptionCoefficients.Length)
                                    break;
                            }

                            // After a failure, Jammed leaves the state waiting for a blank line,
                            // and the Increment below cannot move it out of that state.
                            if (success && !readState.EntryFailed_NeedsReset)
                                Database.Add(new AbsorberDatabaseEntry(entryNumber, entryDescription, absorptionCoefficients));
                            else
                                readState.Jammed();

                            readState.Increment();
                            break;

                        default:

                            // Reached only while waiting for the separator. Non-blank lines are
                            // ignored until a whitespace-only line resets the state.
                            matcher = Regex.Match(line, @"^\s*$");
                            if (matcher.Success) readState.Reset();
                            break;
                    }
                }
            }
        }

        enum EWhichLine
        {
            Default,
            DescriptionLineRead,
            WaitingForBlankLine
        };

        private class ReadState
        {
            private bool _entryFailedNeedsReset;
            private EWhichLine _whichLine;

            public ReadState()
            {
                Reset();
            }

            internal bool EntryFailed_NeedsReset
            {
                get { return _entryFailedNeedsReset; }
                set { _entryFailedNeedsReset = value; }
            }

            internal EWhichLine WhichLine
            {
                get { return _whichLine; }
                private set { _whichLine = value; }
            }

            public void Jammed()
            {
                WhichLine = EWhichLine.WaitingForBlankLine;
            }

            internal void Reset()
            {
                EntryFailed_NeedsReset = false;
                WhichLine = EWhichLine.Default;
            }

            /// <summary>
            /// Advances from Default to DescriptionLineRead to WaitingForBlankLine and stops there.
            /// Only Reset returns the state to Default.
            /// </summary>
            internal void Increment()
            {
                if (WhichLine == EWhichLine.Default)
                    WhichLine = EWhichLine.DescriptionLineRead;
                else
                    if (WhichLine == EWhichLine.DescriptionLineRead)
                        WhichLine = EWhichLine.WaitingForBlankLine;
            }
        }
    }
}
