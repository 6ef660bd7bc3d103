using System.Collections.Generic;

namespace mtconflib
{
    /// <summary>
    /// MTree is not thread safe
    /// </summary>
    public class MTree
    {
        private Node root = new Node();

        public void SET(string val)
        {
            SET(val, (string)null, (string)null, (string)null, (string)null);
        }

        public void SET(string val, string i0)
        {
            SET(val, i0, (string)null, (string)null, (string)null);
        }

        public void SET(string val, string i0, string i1)
        {
            SET(val, i0, i1, (string)null, (string)null);
        }

        public void SET(string val, string i0, string i1, string i2)
        {
            SET(val, i0, i1, i2, (string)null);
        }

        public void SET(string val, string i0, string i1, string i2, string i3)
        {
            Node n = root;
            Node nn;
            foreach (string key in new string[] { i0, i1, i2, i3 })
            {
                if (key == null)
                { break; }//Oddělnavač čísel.

                if (!n.Children.TryGetValue(key, out nn))
                {
                    nn = new Node(); //vytvoř child i pokud ho dím k dispozici
                    n.Children.Add(key, nn);
                }

                n = nn;
            }

            n.Value = val;
        }

        /// <summary>Vrací null pokud kostra stromu nebo některá její část chybí</summary>
        public string GET(string i0)
        {
            return GET(i0, (string)null, (string)null, (string)null);
        }

        /// <summary>Vrací null pokud kostra stromu nebo některá její část chybí</summary>
        public string GET(string i0, string i1)
        {
            return GET(i0, i1, (string)null, (string)null);
        }

        /// <summary>Vrací null pokud kostra stromu nebo některý její část chybí</summary>
        public string GET(string i0, string i1, string i2)
        {
            return GET(i0, i1, i2, (string)null);
        }

        /// <summary>Vrací null pokud kostra stromu nebo některý její část chybí</summary>
        public string GET(string i0, string i1, string i2, string i3)
        {
            Node n = root;

            if (
                (i0 != null && n != null && n.Children.TryGetValue(i0, out n))
                && (i1 != null && n.Children.TryGetValue(i1, out n))
                && (i2 != null && n.Children.TryGetValue(i2, out n))
                && (i3 != null && !n.Children.TryGetValue(i3, out n))
                )
            {
                n = null;
            }

            return n != null ? n.Value : null;
        }

#if TRACE
	public static void TEST()
	{
		MTree tree = new MTree();
		tree.SET("a","1");
		tree.SET("b","1","2");
		tree.SET("c","1","2","3");
		tree.SET("d","1","2","3","4");
		tree.SET("e","11","22","33","44");

		tree.GET("1");
		tree.GET("1","2");
		tree.GET("1","2","3");
		tree.GET("1","2","3","4");
		tree.GET("11","22","33","44");
		tree.GET("x","xxx");
	}
#endif
    }

    class Node
    {
        public string Value;
        public SortedList<string, Node> Children = new SortedList<string, Node>();
    }
}
