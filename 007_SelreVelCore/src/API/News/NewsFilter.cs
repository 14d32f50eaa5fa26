using System;
using System.Collections.Generic;
using System.Reflection;

using SelreVel.Logging;
using SelreVel.Core.Msg;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Encapsulate a filter which can be used for searching the news categories and client news filtering.
    /// 
    /// Symbol        Meaning                Precedence
    /// ------    -------------------------  ----------
    /// ,         logical or                    1
    /// %         logical and not               2
    /// &amp;         logical and                   3
    /// ""        literal expression            4
    /// ()        grouping
    /// 
    /// </summary>
    public class NewsFilter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One shared instance, with no node and no server string, is returned for every empty or
        /// failed parse.
        /// </summary>
        private static readonly NewsFilter noFilter = new NewsFilter(null, null);

        string serverFilterString;
        Node topNode;

        // this needs to stay the same at the server
        private const int MAX_NEWS_QUERY_LEN = 47;

        /// <summary>
        /// No public constructor.
        /// Use NewsFilterFactory instead.
        /// All content may be safely accessed.
        /// </summary>
        /// <param name="serverFilterString"></param>
        /// <param name="topNode"></param>
        private NewsFilter(string serverFilterString, Node topNode)
        {
            this.serverFilterString = serverFilterString;
            this.topNode = topNode;
        }

        /// <summary>
        /// Return an empty, always matching filter.
        /// </summary>
        public static NewsFilter NoFilter
        {
            get { return noFilter; }
        }

        /// <summary>
        /// Return true if this filter will always match
        /// </summary>
        public Boolean IsNoFilter
        {
            get
            {
                return topNode == null;
            }
        }

        /// <summary>
        /// The server requires a filter with similar syntax
        /// </summary>
        public string ServerFilterString
        {
            get { return serverFilterString; }
        }

        /// <summary>
        /// Determine if the specified parser input string will parse. 
        /// If there is a problem the errorString will be populated with information 
        /// and a no-op filter returned to the caller.  If the parse succeeds 
        /// then the returned object (type NewsFilter) is the parser output.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="errorString"></param>
        /// <returns></returns>
        public static NewsFilter NewsFilterFactory(string input, ref string errorString)
        {
            try
            {
                errorString = null;
                Node node;
                // input is passed by ref so the stored server string is the lower-cased,
                // whitespace-free form, not what the user typed.
                if (!parse(ref input, out node, ref errorString))
                {
                    return noFilter;
                }
                return new NewsFilter(input, node);
            }
            catch (Exception e)
            {
                log.Error(e, e);
                errorString = "Internal parsing error";
                return noFilter;
            }
        }

        /// <summary>
        /// Return true if the filter is satisfied by the keywords.
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        internal bool SearchKeywords(string[] keywords)
        {
            if (topNode == null)
            {
                return true; // if there is no query, match all
            }
            return topNode.eval(keywords);
        }

        #region implementation

        /// <summary>
        /// Make sure that the input adheres to the format.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="topNode"></param>
        /// <param name="errorString"></param>
        /// <returns>true if the input is valid and formatted</returns>
        private static bool parse(ref string input, out Node topNode, ref string errorString)
        {
            topNode = null;
            if (input == null || input.Length == 0)
            {
                return true;
            }
            input = input.ToLower();
            // All whitespace is removed, including inside quotes, so "new york" turns into the
            // literal newyork.
            for (int i = input.Length - 1; i >= 0; i--)
            {
                if (char.IsWhiteSpace(input[i]))
                {
                    input = input.Remove(i, 1);
                }
            }
            if (input.Length == 0)
            {
                return true;
            }

            if (input.Length > MAX_NEWS_QUERY_LEN)
            {
                errorString = "Search string is longer than " + MAX_NEWS_QUERY_LEN + " characters";
                return false;
            }

            // syntaxCheck and parse need at least one character; the empty case has already
            // returned above.
            string copy = new string(input.ToCharArray());
            if (!Node.syntaxCheck(copy, ref errorString))
            {
                return false;
            }
            topNode = Node.parse(copy);
            return true;
        }

        /// <summary>
        /// Hold the structure of a filter
        /// </summary>
        private class Node
        {
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Declaration order is the precedence: the operator with the smallest value at depth 0
            /// becomes the root, so OR binds loosest and AND tightest.
            /// </summary>
            private enum NodeType
            {
                OR,
                ANDNOT,
                AND,
                LITERAL
            }


            private NodeType type;
            private Node left, right;
            private string literal;
            private bool exact;

            /// <summary>
            /// A literal entry has only a string
            /// </summary>
            /// <param name="literal"></param>
            /// <param name="exact"></param>
            private Node(string literal, bool exact)
            {
                this.type = NodeType.LITERAL;
                this.literal = literal;
                this.exact = exact;
            }

            /// <summary>
            /// A node has a type and two children
            /// </summary>
            /// <param name="type"></param>
            /// <param name="left"></param>
            /// <param name="right"></param>
            private Node(NodeType type, Node left, Node right)
            {
                this.type = type;
                this.left = left;
                this.right = right;
            }

            private static bool isOp(char chr)
            {
                return (chr == ',' || chr == '&' || chr == '%');
            }

            private static bool isLiteral(char chr)
            {
                // A quote character counts as a literal here, so quotes are not checked for
                // balance.
                return !isOp(chr) && chr != '(' && chr != ')' && chr != '!';
            }

            /// <summary>
            /// Perform a syntax check on the input string
            /// </summary>
            /// <param name="input"></param>
            /// <param name="errorString"></param>
            /// <returns></returns>
            internal static bool syntaxCheck(string input, ref string errorString)
            {
                if (isOp(input[0]) || input[0] == ')' || input[0] == '!')
                {
                    errorString = "Search starts with invalid character: " + input[0];
                    return false;
                }

                int balance = 0;
                for (int i = 0; i < input.Length; i++)
                {
                    char chr = input[i];
                    if (chr == '(')
                    {
                        balance++;
                    }
                    else if (chr == ')')
                    {
                        balance--;
                        if (balance < 0)
                        {
                            errorString = "Missing open paren";
                            return false;
                        }
                    }

                    if (i == input.Length - 1)
                    {
                        // last element
                        if (balance > 0)
                        {
                            errorString = "Missing closing paren";
                            return false;
                        }
                        if (isOp(chr) || chr == '(')
                        {
                            // char is not allowed at end
                            errorString = "Search terminates with invalid character: " + chr;
                            return false;
                        }
                        else
                        {
                            // char is allowed at end of line, continue checking others
                            break;
                        }
                    }
                    // we don't want to check last element because it can't
                    // be followed by anything so we would have been thrown
                    // or broken out of the if statement

                    char next = input[i + 1];
                    bool allowed = true;
                    // The exact-match marker ! may only come before ) or an operator, or at the
                    // very end.
                    if (chr == ')' || chr == '!') // must be followed by closing parens or operators
                    {
                        allowed = (next == ')' || isOp(next));
                    }
                    else if (chr == '(' || isOp(chr)) // must be followed by parens or literals
                    {
                        allowed = (next == '(' || isLiteral(next));
                    }
                    else // must not be followed by an opening paren
                    {
                        allowed = (next != '(');
                    }

                    if (!allowed)
                    {
                        errorString = "Ill-formatted search string";
                        return false;
                    }
                    // legal, continue
                }
                return true;
            }

            private static NodeType CharToNodeType(char chr)
            {
                switch (chr)
                {
                    case '&': return NodeType.AND;
                    case '%': return NodeType.ANDNOT;
                    case ',': return NodeType.OR;
                    default: return NodeType.LITERAL;
                }
            }

            internal static Node parse(string input)
            {
                // strip off outermost parens where it the opening paren
                // matches with the closing paren
                while (input[0] == '(')
                {
                    int balance = 1;
                    bool okay = true;
                    for (int i = 1; i < input.Length; i++)
                    {
                        if (input[i] == '(')
                        {
                            balance++;
                        }
                        else if (input[i] == ')')
                        {
                            balance--;
                            if (balance == 0)
                            {
                                okay = (i == input.Length - 1);
                                break;
                            }
                        }
                    }
                    if (!okay)
                    {
                        break;
                    }
                    input = input.Remove(input.Length - 1, 1);
                    input = input.Remove(0, 1);
                }

                NodeType type = NodeType.LITERAL;
                int pivotPoint = -1;
                int depth = 0;
                bool inQuote = false;
                for (int i = 0; i < input.Length; i++)
                {
                    char chr = input[i];
                    if (chr == '"')
                    {
                        inQuote = !inQuote;
                    }
                    else if (!inQuote && chr == '(')
                    {
                        depth++;
                    }
                    else if (!inQuote && chr == ')')
                    {
                        depth--;
                    }
                    else if (!inQuote && isOp(chr) && depth == 0)
                    {
                        NodeType nodeType = CharToNodeType(chr);
                        // <= keeps the last operator of the lowest-precedence type, so
                        // "a,b,c" splits as (a,b) OR c, nesting to the left.
                        if (nodeType <= type)
                        {
                            type = nodeType;
                            pivotPoint = i;
                        }
                    }
                }

                if (type == NodeType.LITERAL)
                {
                    bool exact = false;
                    if (input.EndsWith("!"))
                    {
                        exact = true;
                        input = input.Remove(input.Length - 1, 1);
                    }
                    // Assumes a matching closing quote; for input like "\"ab" the last character
                    // is dropped regardless.
                    if (input[0] == '"')
                    {
                        // we know there is a close quote
                        input = input.Substring(1, input.Length - 2);
                    }
                    return new Node(input, exact);
                }
                // else
                string left = input.Substring(0, pivotPoint);
                string right = input.Substring(pivotPoint + 1);

                return new Node(type, parse(left), parse(right));
            }
            /// <summary>
            /// Return true if this node's string matches any of the keywords
            /// exactly.
            /// </summary>
            /// <param name="keywords"></param>
            /// <returns></returns>
            private bool containsExactly(string[] keywords)
            {
                foreach (string keyword in keywords)
                {
                    // Literals are already lower-case, so each keyword is lower-cased to make the
                    // match case-insensitive.
                    if (keyword.ToLower().Equals(literal))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Return true if one of the keywords has this node's string
            /// as its root.
            /// </summary>
            /// <param name="keywords"></param>
            /// <returns></returns>
            private bool containsStarting(string[] keywords)
            {
                foreach (string keyword in keywords)
                {
                    if (keyword.ToLower().StartsWith(literal))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// AND and OR short-circuit, so the right side runs only when the left does not decide
            /// the result.
            /// </summary>
            internal bool eval(string[] keywords)
            {
                switch (type)
                {
                    case NodeType.LITERAL:
                        if (exact)
                        {
                            return containsExactly(keywords);
                        }
                        return containsStarting(keywords);
                    case NodeType.AND:
                        if (!left.eval(keywords))
                        {
                            return false;
                        }
                        return right.eval(keywords);
                    case NodeType.ANDNOT:
                        return left.eval(keywords) && !right.eval(keywords);
                    case NodeType.OR:
                        return left.eval(keywords) || right.eval(keywords);
                    default:
                        log.Error("Unknown operator : " + type.ToString());
                        return false;
                }
            }
        }
        #endregion implementation
    }
}
