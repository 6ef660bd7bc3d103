/*
 * Stores string values in a tree up to four key levels deep; MTini.GET fills it from an ini
 * section. SET walks from the root, creating missing nodes, and assigns the value at the end of
 * the path. GET follows the same path and returns null as soon as a level is missing. A value may
 * sit at any depth, including the root when no key is given.
 */
using System.Collections.Generic;

namespace raldezo.PCDR
{
    public class MTree
    {
        private Node root = new Node();

        public static void TEST()
        {
            MTree mTree = new MTree();
            mTree.SET("a", "1", null, null, null);
            mTree.SET("b", "1", "2", null, null);
            mTree.SET("c", "1", "2", "3", null);
            mTree.SET("d", "1", "2", "3", "4");
            mTree.SET("e", "11", "22", "33", "44");
            mTree.GET("1", null, null, null);
            mTree.GET("1", "2", null, null);
            mTree.GET("1", "2", "3", null);
            mTree.GET("1", "2", "3", "4");
            mTree.GET("11", "22", "33", "44");
            mTree.GET("x", "xxx", null, null);
        }

        public string GET(string i0)
        {
            return this.GET(i0, null, null, null);
        }

        public string GET(string i0, string i1)
        {
            return this.GET(i0, i1, null, null);
        }

        public string GET(string i0, string i1, string i2)
        {
            return this.GET(i0, i1, i2, null);
        }

        /// <summary>
        /// The chain stops at the first null key and keeps the node reached so far, while a failed
        /// TryGetValue sets n to null. With the values from TEST, GET("1", "2") returns "b" and
        /// GET("x", "xxx") returns null.
        /// </summary>
        public string GET(string i0, string i1, string i2, string i3)
        {
            Node n = this.root;
            if (i0 != null && n != null && n.Children.TryGetValue(i0, out n) && i1 != null && n.Children.TryGetValue(i1, out n) && i2 != null && n.Children.TryGetValue(i2, out n) && i3 != null && !n.Children.TryGetValue(i3, out n))
            {
                n = null;
            }
            string value;
            if (n != null)
            {
                value = n.Value;
            }
            else
            {
                value = null;
            }
            return value;
        }

        public void SET(string val)
        {
            this.SET(val, null, null, null, null);
        }

        public void SET(string val, string i0)
        {
            this.SET(val, i0, null, null, null);
        }

        public void SET(string val, string i0, string i1)
        {
            this.SET(val, i0, i1, null, null);
        }

        public void SET(string val, string i0, string i1, string i2)
        {
            this.SET(val, i0, i1, i2, null);
        }

        /// <summary>
        /// Keys after the first null are ignored, so SET(v, "a", null, "c", null) stores v at a. An
        /// existing value is overwritten.
        /// </summary>
        public void SET(string val, string i0, string i1, string i2, string i3)
        {
            Node n = this.root;
            string[] strArrays = new string[] { i0, i1, i2, i3 };
            for (int i = 0; i < strArrays.Length; i++)
            {
                string key = strArrays[i];
                if (key == null)
                {
                    break;
                }
                Node nn;
                if (!n.Children.TryGetValue(key, out nn))
                {
                    nn = new Node();
                    n.Children.Add(key, nn);
                }
                n = nn;
            }
            n.Value = val;
        }
    }

    internal class Node
    {
        public string Value;

        public SortedList<string, Node> Children = new SortedList<string, Node>();
    }
}
