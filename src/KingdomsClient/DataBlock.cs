using System.Collections.Generic;
using System.Globalization;

namespace KingdomsClient
{
    /// <summary>
    /// A tree read from a text data file. The text is words separated by white space; "{" opens a
    /// block and "}" closes it; a word right before "{" names that block. For example
    /// "Size { 512 256 } Sprites { { 1 2 } { 3 4 } }" has two named blocks, the first holding
    /// two values and the second two unnamed blocks. Blocks are found by name or by position; a
    /// value reads as a number with AsInt / AsFloat.
    /// </summary>
    public class DataBlock
    {
        private readonly List<DataBlock> m_children = new List<DataBlock>();

        /// <summary>
        /// Reads the whole text as the children of a root block.
        /// </summary>
        public DataBlock(DataBlock parent, string text)
        {
            Parent = parent;
            string[] words = text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            int index = 0;
            ReadChildren(words, ref index);
        }

        private DataBlock(DataBlock parent, string name, string value)
        {
            Parent = parent;
            Name = name;
            Value = value;
        }

        public DataBlock Parent { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// The word of a value; null for a block.
        /// </summary>
        public string Value { get; private set; }
        public int Count { get { return m_children.Count; } }

        public DataBlock this[int index]
        {
            get { return m_children[index]; }
        }

        /// <summary>
        /// The first child block with the name, or null.
        /// </summary>
        public DataBlock this[string name]
        {
            get { return m_children.Find(child => child.Name == name); }
        }

        public int AsInt(int defaultValue)
        {
            int result;
            return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public float AsFloat(float defaultValue)
        {
            float result;
            return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        private void ReadChildren(string[] words, ref int index)
        {
            while (index < words.Length && words[index] != "}")
            {
                string word = words[index++];
                bool namedBlock = index < words.Length && words[index] == "{" && word != "{";
                if (word == "{" || namedBlock)
                {
                    if (namedBlock)
                    {
                        ++index;
                    }
                    DataBlock block = new DataBlock(this, namedBlock ? word : null, null);
                    block.ReadChildren(words, ref index);
                    // Steps over the closing brace.
                    ++index;
                    m_children.Add(block);
                }
                else
                {
                    m_children.Add(new DataBlock(this, null, word));
                }
            }
        }
    }
}
