/*
 * Breaks text into lines by adding up each space-separated word's rendered width, measured with
 * WPF FormattedText in the given font, and ends a line once the total passes the pixel limit.
 */
using System;
using System.Media;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cudafy;

namespace EldaVan
{
    internal class WordWrapText
    {
        public static IEnumerable<string> WrapTextDefault(string text)
        {
            return WrapText(text, 110, "Calibri", 11);
        }

        public static IEnumerable<string> WrapText(string text, double pixels, string fontFamily, float emSize)
        {
            // Splitting on single spaces keeps empty items for repeated spaces, and empty text
            // gives one empty line.
            string[] originalLines = text.Split(new string[] { " " }, StringSplitOptions.None);

            List<string> wrappedLines = new List<string>();

            StringBuilder actualLine = new StringBuilder();
            double actualLength = 0;

            foreach (var item in originalLines)
            {
                System.Windows.Media.FormattedText formatted = new System.Windows.Media.FormattedText(item, 
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(fontFamily), emSize, System.Windows.Media.Brushes.Black);

                actualLine.Append(item + " ");
                actualLength += formatted.Width;

                // Checked after appending, so the word that crosses the limit ends its line; space
                // widths are not counted. With limit 110 and word widths 60, 40 and 30, the first
                // line holds all three words.
                if (actualLength > pixels)
                {
                    // Drops the trailing space added after the last word.
                    wrappedLines.Add(actualLine.Remove(actualLine.Length - 1, 1).ToString());
                    actualLine.Clear();
                    actualLength = 0;
                }
            }
            if (actualLine.Length > 0)
                wrappedLines.Add(actualLine.Remove(actualLine.Length - 1, 1).ToString());

            return wrappedLines;
        }
    } 
}
