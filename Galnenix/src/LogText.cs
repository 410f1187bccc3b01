/*
 * Splits a raw log message on commas: every piece but the last becomes a Category, and the last
 * piece becomes the display Text. A message without commas is kept whole as Text with Categories
 * left null. A null or empty message leaves both Text and Categories null.
 */
using System.Collections.Generic;

namespace Galnenix
{
    public class LogText
    {
        public string OriginalText { get; set; }
        public List<Category> Categories { get; set; }
        public string Text { get; set; }

        public LogText(string text)
        {
            OriginalText = text;

            // Skipped for null or empty input, so Split is never called on null.
            if (!IsOriginalTextNullOrEmpty())
            {
                ParseText();
            }
        }

        private void ParseText()
        {
            var splitted = SplitOriginalText();
            // A single piece means the message held no comma.
            if (splitted.Length > 1)
            {
                Extract(splitted);
            }
            else
            {
                ExtractOnlyText();
            }
        }

        private string[] SplitOriginalText()
        {
            return SplitString(OriginalText);
        }

        private string[] SplitString(string textToSplit)
        {
            return textToSplit.Split(',');
        }

        /// <summary>
        /// Example: "ui,net,Connected" splits into three parts and length is 2, so Text is
        /// "Connected" and the categories are "ui" and "net". Pieces are not trimmed, so "ui,
        /// net,x" yields the category " net".
        /// </summary>
        private void Extract(string[] splitted)
        {
            var length = splitted.Length - 1;
            // Text is still null here, so += acts as a plain assignment.
            Text += splitted[length];
            Categories = new List<Category>(length);
            for (var i = 0; i < length; i++)
            {
                var split = splitted[i];
                Categories.Add(new Category(split));
            }
        }

        private void ExtractOnlyText()
        {
            Text = OriginalText;
        }

        private bool IsOriginalTextNullOrEmpty()
        {
            return string.IsNullOrEmpty(OriginalText);
        }
    }
}
