using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Resources = draraLix.Core.Resources;

namespace draraLix.Text
{
	/// <summary>
	/// This class offers methods to align or wrap the contents of a string in a visually pleasing manner.
	/// </summary>
	public static class StringFormatter
	{
		/// <summary>
		/// Aligns text in a specified width and cropping excess characters from the right if needed.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <param name="alignment">The alignment to use</param>
		/// <returns>A new string with the specified alignment and width.</returns>
		public static string Align(string str, int width, Alignment alignment)
		{
			// Right cropping with a three-dot ellipsis means width must be at least 3, otherwise
			// Align throws ArgumentException.
			return Align(str, width, alignment, Cropping.Right, "...");
		}

		/// <summary>
		/// Aligns text in a specified width.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <param name="alignment">The alignment to use</param>
		/// <param name="cropping">The cropping to apply if the string is too long</param>
		/// <returns>A new string with the specified alignment and width.</returns>
		public static string Align(string str, int width, Alignment alignment, Cropping cropping)
		{
			return Align(str, width, alignment, cropping, "...");
		}

		/// <summary>
		/// Aligns text in a specified width, allowing customization of the ellipsis mark.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <param name="alignment">The alignment to use</param>
		/// <param name="cropping">The cropping to apply if the string is too long</param>
		/// <param name="ellipsis">The ellipsis mark (normally "...") to place if the string is longer than the width</param>
		/// <returns>A new string with the specified alignment and width.</returns>		
		/// <exception cref="ArgumentException">
		/// Thrown if width is smaller than the length of the ellipsis (or twice that when cropping is set to <see cref="Cropping.Both"/>).</exception>
		public static string Align(string str, int width, Alignment alignment, Cropping cropping, string ellipsis)
		{
			return Align(str, width, alignment, cropping, ellipsis, ' ');
		}

		/// <summary>
		/// Aligns text in a specified width, allowing customization of the padding character used.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <param name="alignment">The alignment to use</param>
		/// <param name="cropping">The cropping to apply is the string is too long</param>
		/// <param name="ellipsis">The ellipsis mark (normally "...") to place if the string is longer than the width</param>
		/// <param name="padCharacter">The character to pad the result with</param>
		/// <returns>A new string with the specified alignment and width.</returns>		
		/// <exception cref="ArgumentException">
		/// Thrown if width is smaller than the length of the ellipsis (or twice that when cropping is set to <see cref="Cropping.Both"/>).</exception>
		public static string Align(string str, int width, Alignment alignment, Cropping cropping, string ellipsis, char padCharacter)
		{
			// The width checks against the ellipsis run even when every line fits, so a narrow
			// width fails regardless of the text. A null ellipsis skips them.
			if(str == null) throw new ArgumentNullException("str");
			if(width <= 0) throw new ArgumentOutOfRangeException("width");
			if(ellipsis != null)
			{
				if(cropping != Cropping.Both && width < ellipsis.Length) throw new ArgumentException("width must not be less than the length of ellipsis");
				if(cropping == Cropping.Both && width < (ellipsis.Length * 2)) throw new ArgumentException("width must not be less than twice the length of the ellipsis when cropping is set to Both");
			}

			// Each line is aligned on its own and rejoined with Environment.NewLine, so "\r\n" in
			// the input becomes the platform newline. An empty str gives no lines and an empty
			// result, and a break at the very end adds no extra line.
			string[] lines = SplitAtLineBreaks(str);

			StringBuilder sb = new StringBuilder();

			for(int str_i = 0; str_i < lines.Length; str_i++)
			{
				// The separator goes before every line but the first, so no trailing newline is
				// written.
				if (str_i != 0) sb.Append(Environment.NewLine);

				string s = lines[str_i];
				int len = s.Length;

				//There are three different possibilities:
				//1. Length of the string is less than the target string, pad the difference
				//2. Length of the string is equivalent to the target string, return it unchanged
				//3. Length of string is grater than the target string, truncate it with the specified ellipsis.
				if(len <= width)
					//This is the easy case, don't need to crop, just justify and send it back.
					switch(alignment)
					{
						case Alignment.Left:
							sb.Append(s);
							sb.Append(padCharacter,width-len);
							break;
						case Alignment.Right:
							sb.Append(padCharacter, width-len);
							sb.Append(s);
							break;
						case Alignment.Center:
							// The left side gets the smaller half of an odd difference: width 10
							// and length 5 give 2 pad characters before and 3 after.
							sb.Append(padCharacter, (width - len) / 2);
							sb.Append(s);
							sb.Append(padCharacter, width - len - (width - len)/2);
							break;
						case Alignment.Justified:

							// Words are counted on the untrimmed line but padding is measured on
							// the trimmed one; spaces is the number of gaps between words.
							string t = s.Trim();
							len = t.Length;
							int spaces = GetWordCount(s) - 1;

							// A single word cannot be spread, so it is left-aligned instead.
							if(spaces <= 0)
							{
								sb.Append(t);
								sb.Append(padCharacter, width - len);
								break;
							}


							StringBuilder t2 = new StringBuilder();

							// The slack is shared over the gaps from left to right, each taking
							// slack / gaps left, so later gaps absorb the remainder. For "a b c"
							// at width 12 the slack is 7: the first gap gets 3 more, the second 4
							// more, for a total of 12.
							int extraSpace = width-len;
							bool inWord = true;
							for(int t_i=0; t_i < len; t_i++)
							{
								if(!char.IsWhiteSpace(t[t_i]))
								{
									inWord = true;
									t2.Append(t[t_i]);
									continue;
								}
								else if(inWord)
								{
									// Only the first whitespace character of a run is copied and
									// padded; the rest of the run is dropped because inWord is
									// already false.
									t2.Append(t[t_i]);
									int add = extraSpace / spaces--;
									extraSpace -= add;
									t2.Append(padCharacter, add);
									inWord = false;
								}
							}
						
							sb.Append(t2);
							break;
						default:
							throw new InvalidOperationException("Internal error; Unimplemented Justification specified");
					}
				else
					switch (cropping)
					{
						// With "abcdefgh", width 6 and "..." this returns "abc...".
						case Cropping.Right:
							// As an example of cropping, take that string length is 8 while width is 6.  Two extra characters are in s (8-6=2), we want to replace
							// the last three characters with the defined ellipsis.  So we take the substring of the string from the beginning to the length of the
							// ellipsis subtracted from the total length, then add the ellipsis.
							sb.Append(s.Substring(0, width - ellipsis.Length) + ellipsis);
							break;
						// With "abcdefgh", width 6 and "..." this keeps the last 3 characters:
						// "...fgh".
						case Cropping.Left:
							//This is done essentially the same way as cropping to the right, except we crop from the beginning instead of the end.
							// Same principle applies to the length adjustment.
							sb.Append(ellipsis + s.Substring((len - width) + ellipsis.Length));
							break;
						// The slice is centred on the middle of s: "abcdefgh", width 6 and "."
						// give start 4 - 3 = 1 and length 4, so ".bcde.".
						case Cropping.Both:
							//This is done by getting 1/2 the width, truncating it by half of the ellipsis' length
							// then taking the middle of the string, placing ellipsis on either side.
							sb.Append(ellipsis + s.Substring((len / 2) - (width / 2), width - (ellipsis.Length * 2)) + ellipsis);
							break;
						}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Word wraps text in a specified width, using <see cref="WordWrappingMethod.Optimal"/> and without 
		/// alignment.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <returns>A new string with the specified alignment and width.</returns>
		public static string WordWrap(string str, int width)
		{
			return WordWrap(str, width, WordWrappingMethod.Optimal);
		}

		/// <summary>
		/// Word wraps text in a specified width, allowing customization of the wrapping method but without aligning text.
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The width of the resulting string</param>
		/// <param name="method">The wrapping method to use</param>
		/// <returns>A new string with the specified alignment and width.</returns>
		public static string WordWrap(string str, int width, WordWrappingMethod method)
		{
			if(str == null) throw new ArgumentNullException("str");
			if(width <= 0) throw new ArgumentOutOfRangeException("width");

			// Any method other than Optimal takes the greedy path below.
			if(method == WordWrappingMethod.Optimal)
				return new OptimalWordWrappedString(str, width).ToString();

			// Greedy wrap: characters are read one at a time, and a space or the end of input ends
			// a word. A '\n' stays inside the word buffer and resets the room left on the line.
			StringBuilder final = new StringBuilder(str.Length);

			StringBuilder sb = new StringBuilder();
			int limitRemaining = width;
			StringReader reader = new StringReader(str);

			int c;
			do
			{
				c = reader.Read();
				if(c != -1 && c != ' ')
				{
					sb.Append((char)c);
					if(c == '\n') limitRemaining = width; //Reset limit remaining.
					continue;
				}

				// A word longer than the room left moves to a new line. A word longer than width
				// is also cut into width-sized pieces, each on its own line: width 4 and
				// "abcdefghij" give "abcd", "efgh", then "ij" with 2 left.
				if(sb.Length > limitRemaining)
				{
					//The current word is too big for the remaining space.
					//While the current word is bigger then width, add it on a new line and trim it.
					while(sb.Length > width)
					{
						final.Append('\n');
						final.Append(sb.ToString(0, width));
						sb.Remove(0, width);
						limitRemaining = width;
					}

					//After the loop, add as many as we can on the last line.
					final.Append('\n');
					final.Append(sb);
					limitRemaining = width - sb.Length;
					sb.Length = 0;
				}
				else
				{
					final.Append(sb);
					limitRemaining -= sb.Length;
					sb.Length = 0;
				}
				// A separating space is written only while room remains. When the line is exactly
				// full the space is dropped and the next word starts a new line.
				if(c != -1 && limitRemaining > 0)
				{
					final.Append(' ');
					limitRemaining--;
				}
			} while(c != -1);

			reader.Close();
			return final.ToString();
		}

		/// <summary>
		/// <circa>Word wraps and aligns the given string along the margins.</circa>
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The maximum number of characters per line.</param>
		/// <param name="method">The <see cref="WordWrappingMethod"/> to use on the given string.</param>
		/// <returns>A word-wrapped string aligned along the desired margins.  No trailing newline is added.</returns>
		public static string WordWrap(string str, int width, WordWrappingMethod method, Alignment alignment)
		{
			return WordWrap(str, width, method, alignment, ' ');
		}

		/// <summary>
		/// <circa>Word wraps and aligns the given string along the margins.</circa>
		/// </summary>
		/// <param name="str">The string to align</param>
		/// <param name="width">The maximum number of characters per line.</param>
		/// <param name="method">The <see cref="WordWrappingMethod"/> to use on the given string.</param>
		/// <param name="padCharacter">The character use for filling in the vertical parts of text alignment.</param>
		/// <returns>A word-wrapped string aligned along the desired margins.  No trailing newline is added.</returns>
		public static string WordWrap(string str, int width, WordWrappingMethod method, Alignment alignment, char padCharacter)
		{
			// Wrapping runs first, then alignment pads each wrapped line to width. The empty
			// ellipsis passes Align's width checks for any positive width, and Left cropping only
			// applies to a wrapped line still longer than width.
			return Align(WordWrap(str, width, method), width, alignment, Cropping.Left, "", padCharacter);
		}

		/// <summary>
		/// Splits the given string at line breaks and returns an array of strings.
		/// </summary>
		/// <param name="str">The body of text to split.</param>
		/// <returns>An array of strings representing the given text, split by linebreaks.</returns>
		public static string[] SplitAtLineBreaks(string str)
		{
			return SplitAtLineBreaks(str, false);
		}

		/// <summary>
		/// Splits the given string at line breaks and returns an array of strings.
		/// </summary>
		/// <param name="str">The body of text to split.</param>
		/// <param name="removeEmptyLines">Set to <c>true</c> to remove empty lines (ie, when the text contains two consecutive line breaks).</param>
		/// <returns>An array of strings representing the given text, split by linebreaks.</returns>
		public static string[] SplitAtLineBreaks(string str, bool removeEmptyLines)
		{
			var lines = new System.Collections.Generic.List<string>();
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < str.Length; i++)
			{
				// "\r\n" counts as one break by stepping past the '\r'; a lone '\r' or '\n' is
				// also a break.
				if(i < str.Length - 1 && str[i] == '\r' && str[i + 1] == '\n') i++;

				if(str[i] == '\n' || str[i] == '\r')
				{
					// Consecutive breaks yield empty entries unless removeEmptyLines is set.
					if(!removeEmptyLines || sb.Length > 0) lines.Add(sb.ToString());
					sb.Length = 0;
				}
				else
					sb.Append(str[i]);
			}

			// Trailing text without a break is kept. A break at the very end adds no empty last
			// entry, and an empty string gives an empty array.
			if(sb.Length > 0) lines.Add(sb.ToString());

			return lines.ToArray();
		}

		/// <summary>
		/// Returns the number of words contained in the given string.
		/// </summary>
		/// <param name="str">The string subject to an accounting of its words.</param>
		/// <returns>THe number of words contained within the string <paramref name="str">str</paramref>.</returns>
		public static int GetWordCount(string str)
		{
			if(str == null) throw new ArgumentNullException("str");

			// A word is a maximal run of non-whitespace. It is counted when the run ends, and once
			// more below if the string ends inside one, so "  a  bc " gives 2.
			int wordCount = 0;
			bool inWord = false;

			for(int str_i = 0; str_i < str.Length; str_i++)
				if(!Char.IsWhiteSpace(str[str_i])) inWord = true;
				else
					if(inWord)
					{
						wordCount++;
						inWord = false;
					}

			if(inWord) wordCount++;

			return wordCount;
		}

		/// <summary>
		/// Minimum-raggedness wrap: each paragraph is broken so that the sum of squared trailing
		/// slack over its lines is smallest, found by memoised recursion over the last break point.
		/// </summary>
		class OptimalWordWrappedString
		{
			/// <summary>
			/// This is 2^30 - 1, so adding two of these in FindLastOptimalBreak still fits in an
			/// int.
			/// </summary>
			const int mInfinity = 1073741823;  // This is a very large value that is not likely to be surpassed - note that it's not int.MaxValue, to avoid overflow problems.

			WordInfo[] mWordList;
			LineBreakResult[] mfCache;
			string mStr;
			int mLineWidth;
			StringBuilder mResult = new StringBuilder();
			int[,] mCostCache;

			public OptimalWordWrappedString(string s, int lineWidth)
			{
				// Paragraphs are split on '\n' only, and each is wrapped independently. Trim then
				// drops a '\r' left over from "\r\n" along with edge whitespace.
				string[] lines = s.Split('\n');

				for(int i = 0; i < lines.Length; i++)
				{
					mStr = lines[i].Trim();
					mLineWidth = lineWidth;
					BuildWordList(mStr, mLineWidth);
					// The cost cache holds word count squared entries per paragraph, so memory
					// grows quadratically with paragraph length.
					mCostCache = new int[mWordList.Length, mWordList.Length];
					
					// Using -1 as 'not valid' marker.
					for(int j = 0; j < mWordList.Length; j++)
						for(int k = 0; k < mWordList.Length; k++)
							mCostCache[j, k] = -1;

					mfCache = new LineBreakResult[mWordList.Length];

					Stack<int> optimalBreaks = new Stack<int>();
					// The walk is seeded at the last word. Each result's K is the last word of the
					// preceding line, and -1 means the first line has been reached. BuildWordList
					// always adds at least one entry, so an empty paragraph still has index 0.
					LineBreakResult result = new LineBreakResult(0, mWordList.Length - 1);

					// Breaks are stacked so they pop in reading order.
					optimalBreaks.Push(result.K);
					while(result.K >= 0)
					{
						result = FindLastOptimalBreak(result.K);
						if(result.K >= 0) optimalBreaks.Push(result.K);
					}

					int lineStart = 0;

					while(optimalBreaks.Count > 0)
					{
						int lineEnd = optimalBreaks.Pop();

						mResult.Append(GetWords(lineStart, lineEnd));
						// Newlines go between lines and between paragraphs only, never after the
						// last.
						if(optimalBreaks.Count > 0) mResult.Append(Environment.NewLine);

						lineStart = lineEnd + 1;
					}
					if(i != lines.Length - 1)
						mResult.Append(Environment.NewLine);
				}

				// Only mResult is needed after construction, so the per-paragraph working state is
				// released.
				mWordList = null;
				mfCache = null;
				mStr = null;
				mCostCache = null;
			}

			public override string ToString()
			{
				return mResult.ToString();
			}

			/// <summary>
			/// Returns the words between, and including, word <paramref name="i">i</paramref> through word <paramref name="j">j</paramref>.
			/// </summary>
			/// <param name="i">The index of the first word.</param>
			/// <param name="j">The index of the last word.</param>
			/// <returns>A string containing all the words between/including <paramref name="i">i</paramref> and <paramref
			/// name="j">j</paramref></returns>
			string GetWords(int i, int j)
			{
				int totalStart = mWordList[i].pos;
				// spacesBefore is a running count of separator spaces, so the difference between
				// words j and j+1 is the gap to leave out: 1 after a space, 0 between pieces of a
				// split long word.
				int totalEnd = j + 1 >= mWordList.Length ? mStr.Length : mWordList[j + 1].pos - (mWordList[j + 1].spacesBefore - mWordList[j].spacesBefore);

				return mStr.Substring(totalStart, totalEnd - totalStart);
			}

			/// <summary>
			/// Populates the <see cref="mWordList">mWordList</see> array based on the given string, <paramref name="s">s</paramref>
			/// </summary>
			/// <param name="s">The string to describe.</param>
			/// <param name="lineWidth">The maximum number of characters to put on one line.</param>
			void BuildWordList(string s, int lineWidth)
			{
				var wordInfoList = new System.Collections.Generic.List<WordInfo>();
				bool foundWordChar = false;
				WordInfo currWord = new WordInfo();
				currWord.pos = 0;

				int numSpaces = 0;
				int currPos = 0;

				for(int i = 0; i < s.Length; i++)
				{
					char c = s[i];

					// Only the first space after a word character is a separator; further spaces
					// in the run fall through and count as leading characters of the next word.
					if(foundWordChar && c == ' ')
					{
						numSpaces++;
						// This skips the empty entry left when a forced split at lineWidth lands
						// right before a space.
						if(currWord.pos != i)
							wordInfoList.Add(currWord);
						currWord = new WordInfo();
						currWord.spacesBefore = numSpaces;
						currWord.pos = i + 1;
						foundWordChar = false;
						continue;
					}

					if(c != ' ')
					{
						foundWordChar = true;
					}

					// totalLength is a running total of non-separator characters, which SumWidths
					// takes differences of.
					currWord.length++;
					currPos++;

					currWord.totalLength = currPos;

					// A word that reaches lineWidth is cut here. The next piece keeps the same
					// spacesBefore, so GetWords rejoins the pieces without a space.
					if(currWord.length == lineWidth)
					{
						wordInfoList.Add(currWord);
						currWord = new WordInfo();
						currWord.spacesBefore = numSpaces;
						currWord.pos = i + 1;
						continue;
					}
				}
				wordInfoList.Add(currWord);
				mWordList = wordInfoList.ToArray();
			}

			/// <summary>
			/// Sums the number of character lengths of word <paramref name="i">i</paramref> through word
			/// <paramref name="j">j</paramref>, inclusive, recalculating appropriate intra-word space
			/// counts as well.
			/// </summary>
			/// <param name="i">The index of the first word to consider.</param>
			/// <param name="j">The index of the last word to consider.</param>
			/// <returns>The sum of the character lengths of each word between <paramref name="i">i</paramref>
			/// and <paramref name="j">j</paramref>, inclusive.</returns>
			int SumWidths(int i, int j)
			{
				if(i != 0)
					// Subtract the total length of the previous word (word i - 1), 
					// since TotalLength of the current word includes all previous lengths
					return mWordList[j].totalLength - mWordList[i - 1].totalLength; // this is by definition exclusive of i.
				else
					// The current word is the first word in the line. For definitionally convenient use of
					// SumWidths(), we treat the first word as starting with a single space in front (even though it doesn't
					// actually) so we don't need to reserve space for it in calculating the remaining break width.
					return mWordList[j].totalLength;
			}

			/// <summary>
			/// Returns the cost of fitting words <paramref name="i">i</paramref> through <paramref name="j">j</paramref>
			/// on one line.
			/// </summary>
			/// <param name="i">The index of the first word.</param>
			/// <param name="j">The index of the last word.</param>
			/// <returns>THe cost of putting the words <paramref name="i">i</paramref> through <paramref name="j">j</paramref>
			/// on a single line.  A cost of <see cref="mInfinity">mInfinity</see> indicates that no valid break is possible.
			/// </returns>
			int GetCost(int i, int j)
			{
				int linebreakCost = mCostCache[i, j];

				if(linebreakCost == -1)
				{
					// Slack is width minus separators minus word characters: "ab cde" at width 10
					// gives 10 - 1 - 5 = 4, for a cost of 16.
					linebreakCost = mLineWidth - (mWordList[j].spacesBefore - mWordList[i].spacesBefore) - SumWidths(i, j);

					// Negative slack means the words do not fit. Otherwise squaring favours even
					// lines over one very short one. The last line is charged like any other.
					if(linebreakCost < 0)
						linebreakCost = mInfinity;
					else
						linebreakCost *= linebreakCost;

					mCostCache[i, j] = linebreakCost;
				}

				return linebreakCost;
			}

			/// <summary>
			/// Determines the last optimal break point, based on the line before the current.
			/// </summary>
			/// <param name="j">The index of the last word on the line proceeding the current</param>
			/// <returns>A <see cref="LineBreakResult">LineBreakResult</see> containing the optimal line break,
			/// and its associated cost.</returns>
			LineBreakResult FindLastOptimalBreak(int j)
			{
				if(mfCache[j] != null)
					return mfCache[j];

				// If words 0 to j fit on one line, no earlier break is needed, which is marked by
				// K = -1.
				int lineCost = GetCost(0, j);

				if(lineCost < mInfinity)
					return new LineBreakResult(lineCost, -1);

				LineBreakResult result = new LineBreakResult();

				// Otherwise every k is tried as the end of the previous line, so words k+1 to j
				// form the last one.
				for(int k = 0; k < j; k++)
				{
					int breakCost = FindLastOptimalBreak(k).Cost + GetCost(k + 1, j);
					if(breakCost < result.Cost)
					{
						result.Cost = breakCost;
						result.K = k;
					}
				}

				// Results are cached only for a j that needs a break; the one-line case stays
				// cheap through the cost cache.
				mfCache[j] = result;
				return result;
			}

			#region Nested Structs
			private struct WordInfo
			{
				public int spacesBefore; 
				public int pos;
				public int length;
				public int totalLength;
			}

			private class LineBreakResult
			{
				public int Cost;
				public int K;

				/// <summary>
				/// The default means no break has been found yet; the loop replaces it with the
				/// first finite cost.
				/// </summary>
				public LineBreakResult() { this.Cost = mInfinity; this.K = -1; }
				public LineBreakResult(int cost, int k) { this.Cost = cost; this.K = k; }
			}
			#endregion
		}

		/// <summary>
		/// Formats the columns in columns with the given indentation like this:
		/// <code>
		/// ####...####  #####...####  ####
		/// ####...####  #####...####  ####
		/// </code>
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if <c>indent</c> or <c>columnSpacing</c> are negative.</exception>
		/// <returns>A multiline string with the columns aligned according to the given arguments.</returns>
		public static string FormatInColumns(int indent, int columnSpacing, params ColumnInfo[] columns)
		{
			if(columnSpacing < 0)
				throw new ArgumentException("columnSpacing must not be less than zero", "columnSpacing");

			if(indent < 0)
				throw new ArgumentException("indent must not be less than zero", "indent");

			// No columns gives an empty string rather than blank lines.
			if(columns.Length == 0) return "";

			string[][] lines = new string[columns.Length][];

			int tallestColumn = 0;
			for(int i = 0; i < columns.Length; i++)
			{
				// Each column is wrapped and then padded or cropped to its own width, so every
				// text line of a column is Width characters long.
				lines[i] = SplitAtLineBreaks(WordWrap(columns[i].Content, columns[i].Width, columns[i].WordWrappingMethod,
				                                      columns[i].Alignment, ' '));
				// The tallest column sets the row count; shorter columns are filled with blank
				// rows.
				tallestColumn = System.Math.Max(lines[i].Length, tallestColumn);
			}

			int[] emptySpace = new int[columns.Length];

			for(int i = 0; i < columns.Length; i++)
			{
				switch(columns[i].VerticalAlignment)
				{
					case VerticalAlignment.Top:
						emptySpace[i] = 0;
						break;
					case VerticalAlignment.Bottom:
						emptySpace[i] = tallestColumn - lines[i].Length;
						break;
					case VerticalAlignment.Middle:
						// An odd leftover goes below: a tallest column of 5 and a column of 2
						// lines give 1 blank row above and 2 below.
						emptySpace[i] = ((tallestColumn - lines[i].Length) / 2);
						break;
					default:
						throw new InvalidOperationException(Core.Resources.CommandLineStrings.InternalErrorUnimplementedVerticalAlignmentUsed);
				}
			}

			StringBuilder sb = new StringBuilder();
			for(int row = 0; row < tallestColumn; row++)
			{
				sb.Append(' ', indent);
				for(int col = 0; col < columns.Length; col++)
				{
					// Rows outside a column's text are filled with Width spaces so that later
					// columns stay lined up.
					if(row >= emptySpace[col] && row - emptySpace[col] < lines[col].Length)
						sb.Append(lines[col][row - emptySpace[col]]);
					else
						sb.Append(' ', columns[col].Width);

					// Spacing goes only between columns, so rows have no trailing spacing, and the
					// last row has no trailing newline.
					if(col < columns.Length - 1) sb.Append(' ', columnSpacing);
				}
				if(row != tallestColumn - 1) sb.Append(Environment.NewLine);
			}
			return sb.ToString();
		}
	}
}
