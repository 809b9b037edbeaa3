using System;
using System.Globalization;
using System.Text;
using draraLix.Text;
using Xunit;

namespace draraLix.Tests
{
    public class TextTests
    {
        [Fact]
        public void VariableExpanderTakesDictionaryThenEventAndLeavesUnknownNames()
        {
            var expander = new VariableExpander("Hello ${USER}, ${ROLE} ${NOPE} ${UNCLOSED");
            expander.Variables["USER"] = "Ann";
            expander.ExpandVariable += (s, e) => { if (e.Name == "ROLE") e.Value = "admin"; };
            Assert.Equal("Hello Ann, admin ${NOPE} ${UNCLOSED", expander.ExpandedString);
            expander.Variables["USER"] = "Bob";
            Assert.Equal("Hello Bob, admin ${NOPE} ${UNCLOSED", expander.ExpandedString);
            expander.SourceString = "${USER}${USER}";
            Assert.Equal("BobBob", expander.ExpandedString);
        }

        [Fact]
        public void EventCanOverrideOrWithdrawADictionaryValue()
        {
            var expander = new VariableExpander("${A}-${B}");
            expander.Variables["A"] = "a";
            expander.Variables["B"] = "b";
            expander.ExpandVariable += (s, e) =>
            {
                Assert.Equal("${", e.Chars.Opening);
                if (e.Name == "A") e.Value = "override"; else e.Handled = false;
            };
            Assert.Equal("override-${B}", expander.Expand());
        }

        [Fact]
        public void CustomDelimitersIncludingNameEndingAtWhitespace()
        {
            var expander = new VariableExpander("%DIR%\\bin $USER rest", new[] { new VariableChars("%", "%"), new VariableChars("$", "") });
            expander.Variables["DIR"] = "C:\\app";
            expander.Variables["USER"] = "ann";
            Assert.Equal("C:\\app\\bin ann rest", expander.Expand());
            expander.SourceString = "end $USER";
            Assert.Equal("end ann", expander.Expand());
        }

        [Fact]
        public void EnvironmentAndSpecialFolderExpansion()
        {
            Environment.SetEnvironmentVariable("DRARALIX_TEST", "v");
            Assert.Equal("a/v/b ${DRARALIX_NONE}", BaseVariableExpander.ExpandEnvironmentVariables("a/${DRARALIX_TEST}/b ${DRARALIX_NONE}"));
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            Assert.Equal(appData + "/BioWes/v", new FilePathVariableExpander("${folder.applicationdata}/BioWes/${DRARALIX_TEST}").Expand());
            Assert.Equal("${folder.Nowhere}/x", new IO.Path("${folder.Nowhere}/x").ExpandEnvironmentVariablesEx().ToString());
        }

        [Fact]
        public void PluralsPickTextByThresholds()
        {
            var plurals = new PluralsExpander(CultureInfo.InvariantCulture);
            string Files(object n) => string.Format(plurals, "{0} {0:!files|1|file|2|files}, {1:N1}", n, 1234.5);
            Assert.Equal("0 files, 1,234.5", Files(0));
            Assert.Equal("1 file, 1,234.5", Files(1));
            Assert.Equal("7 files, 1,234.5", Files(7L));
            Assert.Equal("-3 files, 1,234.5", Files(-3));
            Assert.Equal(" none", string.Format(plurals, "{0} {1:!none|1|one}", null, null));
            Assert.Equal("few", string.Format(plurals, "{0:!2|two or less|3|few|5|many}", 3));
            Assert.Equal("two or less", string.Format(plurals, "{0:!2|two or less|3|few|5|many}", 0));
            Assert.Throws<FormatException>(() => string.Format(plurals, "{0:!one|1}", 1));
            Assert.Throws<FormatException>(() => string.Format(plurals, "{0:!one|x|two}", 5));
            Assert.Throws<FormatException>(() => string.Format(plurals, "{0:!one|1|many}", "many"));
        }

        [Fact]
        public void StringFormatterAlignsCropsWrapsAndLaysOutColumns()
        {
            Assert.Equal("ab    ", StringFormatter.Align("ab", 6, Alignment.Left));
            Assert.Equal("    ab", StringFormatter.Align("ab", 6, Alignment.Right));
            Assert.Equal("  ab   ", StringFormatter.Align("ab", 7, Alignment.Center));
            Assert.Equal("a    b    c", StringFormatter.Align("a b c", 11, Alignment.Justified));
            Assert.Equal("abc...", StringFormatter.Align("abcdefgh", 6, Alignment.Left));
            Assert.Equal("...fgh", StringFormatter.Align("abcdefgh", 6, Alignment.Left, Cropping.Left));
            Assert.Equal(".bcde.", StringFormatter.Align("abcdefgh", 6, Alignment.Left, Cropping.Both, "."));
            Assert.Throws<ArgumentException>(() => StringFormatter.Align("a", 2, Alignment.Left));

            Assert.Equal("aaa bb\ncc \ndddddd\nee", StringFormatter.WordWrap("aaa bb cc dddddd ee", 6, WordWrappingMethod.Greedy));
            Assert.Equal("aaa\nbb cc\ndddddd\nee", StringFormatter.WordWrap("aaa bb cc dddddd ee", 6, WordWrappingMethod.Optimal));

            string columns = StringFormatter.FormatInColumns(2, 1,
                new ColumnInfo(4, "-v", Alignment.Left, VerticalAlignment.Bottom, WordWrappingMethod.Greedy), new ColumnInfo(10, "verbose output of all", Alignment.Right, VerticalAlignment.Top, WordWrappingMethod.Greedy));
            Assert.Equal(new[] { "         verbose ", "       output of ", "  -v          all" }, columns.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void StringFormatterAlignsEveryLineToTheWidth()
        {
            Assert.Equal("a  b" + Environment.NewLine + "    " + Environment.NewLine + "c   ", StringFormatter.Align("a b\n\nc", 4, Alignment.Justified));
            Assert.Equal("ab..." + Environment.NewLine + "cd   ", StringFormatter.Align("abcdefgh\ncd", 5, Alignment.Left));
        }

        [Fact]
        public void DiacriticsAreStrippedDirectlyAndAsEncoderFallback()
        {
            Assert.Equal("Prilis zlutoucky kun upel dabelske ody", "Příliš žluťoučký kůň úpěl ďábelské ódy".StripDiacritics());
            Encoding ascii = Encoding.GetEncoding("us-ascii", new EncoderStripDiacriticsFallback(), DecoderFallback.ExceptionFallback);
            Assert.Equal("Zlutoucky kun", ascii.GetString(ascii.GetBytes("Žluťoučký kůň")));
        }
    }
}
