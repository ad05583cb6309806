/*
 * Provides extension methods that search a WinForms TreeView, a TreeNodeCollection or a TreeNode
 * subtree for nodes by text or by a predicate. The recursive TreeNode overloads walk depth-first
 * in pre-order, testing a node before its children, and the TreeView overloads build on them.
 * Single-result TreeView searches try the selected node's subtree first and then each root in
 * order, while list searches gather matches across all roots. Text matching trims the query and
 * compares upper-cased strings as whole text, prefix or substring. The next and previous helpers
 * step through the ordered match list from the selected node, wrapping at either end, so repeated
 * calls cycle through every match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    public static class TreeHelper
    {
        /// <summary>
        /// Looks only at the nodes directly in the collection and does not descend into children.
        /// It compares with InvariantCultureIgnoreCase and does not trim, so " Motor" will not
        /// match "Motor".
        /// </summary>
        public static TreeNode FindNodeByText(this TreeNodeCollection nodes, string text)
        {
            // A null or empty collection, or a null or empty query, gives null instead of an
            // exception.
            if (nodes == null || (nodes.Count == 0) || string.IsNullOrEmpty(text))
            {
                return null;
            }

            return nodes.Cast<TreeNode>().FirstOrDefault(node => 
                string.Compare(node.Text, text, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Prefers matches inside the selected node's subtree, so a match under the selection wins
        /// over an earlier match elsewhere in the tree.
        /// </summary>
        public static TreeNode FindNodeByText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            // With no selection the TreeNode overload returns null at once and the search falls
            // through to the roots.
            var result = FindNodeByText(tree.SelectedNode, text);
            if (result != null)
            {
                return result;
            }

            // This pass walks every root again, including the selected subtree already searched,
            // so the result is the first pre-order match in the whole tree.
            foreach (TreeNode node in tree.Nodes)
            {
                result = FindNodeByText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches a node whose whole text equals the query after trimming and upper-casing both.
        /// For example, "  motor " matches a node titled "MOTOR" or "Motor", but not "Motor1". The
        /// query must be non-null, because Trim is called on it before any check.
        /// </summary>
        public static TreeNode FindNodeByText(this TreeNode root, string text)
        {
            if (root == null)
            {
                return null;
            }

            // A query made only of spaces becomes empty here and returns null rather than matching
            // every node.
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // ToUpper without an argument uses the current culture, so both sides are upper-cased
            // the same way before the plain == comparison.
            text = text.ToUpper();
            if (!string.IsNullOrEmpty(root.Text) && (root.Text.ToUpper() == text))
            {
                return root;
            }

            // Children are searched in their collection order, and the first hit anywhere below is
            // returned. The already prepared query is passed on, and trimming and upper-casing it
            // again gives the same string.
            foreach (TreeNode node in root.Nodes)
            {
                var result = FindNodeByText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same order as the whole-text TreeView search: the selected subtree first, then each
        /// root, returning the first prefix match.
        /// </summary>
        public static TreeNode FindNodeByFirstPartOfText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var result = FindNodeByFirstPartOfText(tree.SelectedNode, text);
            if (result != null)
            {
                return result;
            }

            foreach (TreeNode node in tree.Nodes)
            {
                result = FindNodeByFirstPartOfText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches a node whose upper-cased text starts with the query. For example, "mot" matches
        /// "Motor1" but not "DCMotor".
        /// </summary>
        public static TreeNode FindNodeByFirstPartOfText(this TreeNode root, string text)
        {
            if (root == null)
            {
                return null;
            }

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            text = text.ToUpper();
            if (!string.IsNullOrEmpty(root.Text))
            {
                var upperCase = root.Text.ToUpper();
                // Ordinal IndexOf returning 0 means the query sits at the very start of the node
                // text.
                if (upperCase.IndexOf(text, StringComparison.Ordinal) == 0)
                {
                    return root;
                }
            }

            foreach (TreeNode node in root.Nodes)
            {
                var result = FindNodeByFirstPartOfText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same order as the whole-text TreeView search, but a node matches when the query appears
        /// anywhere in its text.
        /// </summary>
        public static TreeNode FindNodeByPartOfText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var result = FindNodeByPartOfText(tree.SelectedNode, text);
            if (result != null)
            {
                return result;
            }

            foreach (TreeNode node in tree.Nodes)
            {
                result = FindNodeByPartOfText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches when the upper-cased query occurs anywhere in the upper-cased node text. For
        /// example, "tor" matches both "Motor1" and "Rotor".
        /// </summary>
        public static TreeNode FindNodeByPartOfText(this TreeNode root, string text)
        {
            if (root == null)
            {
                return null;
            }

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            text = text.ToUpper();
            if (!string.IsNullOrEmpty(root.Text))
            {
                var upperCase = root.Text.ToUpper();
                // -1 means not found, so any other index counts as a match, including 0 for a
                // prefix.
                if (upperCase.IndexOf(text, StringComparison.Ordinal) != -1)
                {
                    return root;
                }
            }

            foreach (TreeNode node in root.Nodes)
            {
                var result = FindNodeByPartOfText(node, text);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects substring matches from every root in tree order and ignores the selection. An
        /// empty or blank query gives an empty list, because each root returns null and is filtered
        /// out.
        /// </summary>
        public static List<TreeNode> GetAllMatchingNodes(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var result = new List<TreeNode>();
            // The Where drops null results from blank queries and empty lists from subtrees
            // without matches before they are added.
            foreach (var children in tree.Nodes.Cast<TreeNode>().Select(node => GetAllMatchingNodes(node, text)).
                Where(children => (children != null) && (children.Count > 0)))
            {
                result.AddRange(children);
            }

            return result;
        }
        
        /// <summary>
        /// Returns the node itself first if it matches, then its descendants' matches in pre-order.
        /// Returns null instead of an empty list for a null root or a blank query.
        /// </summary>
        public static List<TreeNode> GetAllMatchingNodes(this TreeNode root, string text)
        {
            if (root == null)
            {
                return null;
            }

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            text = text.ToUpper();

            var result = new List<TreeNode>();
            if (!string.IsNullOrEmpty(root.Text))
            {
                var upperCase = root.Text.ToUpper();
                if (upperCase.IndexOf(text, StringComparison.Ordinal) != -1)
                {
                    result.Add(root);
                }
            }

            foreach (var children in root.Nodes.Cast<TreeNode>().Select(node => GetAllMatchingNodes(node, text)).
                Where(children => (children != null) && (children.Count > 0)))
            {
                result.AddRange(children);
            }

            return result;
        }

        /// <summary>
        /// Cycles forward through substring matches from the current selection. The caller is
        /// expected to select the returned node so that the next call moves on from it.
        /// </summary>
        public static TreeNode FindNextNodeByPartOfText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var selected = tree.SelectedNode;
            if (selected == null)
            {
                // With nothing selected, the first match in the tree is returned, or null if there
                // is none.
                return FindNodeByPartOfText(tree, text);
            }

            var allMatching = GetAllMatchingNodes(tree, text);
            if ((allMatching != null) && (allMatching.Count > 0))
            {
                // The selected node is found by reference in the pre-order list. For example, with
                // matches [A, B, C], selected B gives C and selected C wraps to A.
                for (var i = 0; i < allMatching.Count; ++i)
                {
                    if (allMatching[i] == selected)
                    {
                        if ((i + 1) >= allMatching.Count)
                        {
                            return allMatching[0];
                        }
                        return allMatching[i + 1];
                    }
                }
            }
            // If the selected node is not itself a match, or nothing matches at all, the selection
            // is returned unchanged rather than jumping to the nearest match.
            return selected;
        }

        /// <summary>
        /// Mirror of FindNextNodeByPartOfText that steps backwards: with matches [A, B, C],
        /// selected B gives A and selected A wraps to C.
        /// </summary>
        public static TreeNode FindPrevNodeByPartOfText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var selected = tree.SelectedNode;
            if (selected == null)
            {
                return FindNodeByPartOfText(tree, text);
            }

            var allMatching = GetAllMatchingNodes(tree, text);
            if ((allMatching != null) && (allMatching.Count > 0))
            {
                for (var i = 0; i < allMatching.Count; ++i)
                {
                    if (allMatching[i] == selected)
                    {
                        if (i <= 0)
                        {
                            return allMatching[allMatching.Count - 1];
                        }
                        return allMatching[i - 1];
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Gives the same pre-order list of substring matches as GetAllMatchingNodes, built with
        /// plain loops instead of LINQ. Null child results from blank queries are skipped, so a
        /// blank query also gives an empty list.
        /// </summary>
        public static List<TreeNode> FindAllNodeByPartOfText(this TreeView tree, string text)
        {
            if (tree == null)
            {
                return null;
            }

            var results = new List<TreeNode>();
            foreach (TreeNode node in tree.Nodes)
            {
                var result = FindAllNodeByPartOfText(node, text);
                if (result != null)
                {
                    results.AddRange(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Like GetAllMatchingNodes on a node, this returns null for a null root or a blank query,
        /// and otherwise a possibly empty list.
        /// </summary>
        public static List<TreeNode> FindAllNodeByPartOfText(this TreeNode root, string text)
        {
            if (root == null)
            {
                return null;
            }

            text = text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            text = text.ToUpper();
            var results = new List<TreeNode>();
            if (!string.IsNullOrEmpty(root.Text))
            {
                var upperCase = root.Text.ToUpper();
                if (upperCase.IndexOf(text, StringComparison.Ordinal) != -1)
                {
                    results.Add(root);
                }
            }

            foreach (TreeNode node in root.Nodes)
            {
                var result = FindAllNodeByPartOfText(node, text);
                if (result != null)
                {
                    results.AddRange(result);
                }
            }

            return results;
        }

        /// <summary>
        /// Uses the same search order as the text-based TreeView searches. The predicate is never
        /// null-checked and is called on each visited node until one returns true, so it should
        /// have no side effects that depend on how often it runs.
        /// </summary>
        public static TreeNode FindNodeByPredicate(this TreeView tree, Predicate<TreeNode> predicate)
        {
            if (tree == null)
            {
                return null;
            }

            var result = FindNodeByPredicate(tree.SelectedNode, predicate);
            if (result != null)
            {
                return result;
            }

            foreach (TreeNode node in tree.Nodes)
            {
                result = FindNodeByPredicate(node, predicate);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first node in pre-order for which the predicate holds, testing the root
        /// before its children.
        /// </summary>
        public static TreeNode FindNodeByPredicate(this TreeNode root, Predicate<TreeNode> predicate)
        {
            if (root == null)
            {
                return null;
            }

            if (predicate(root))
            {
                return root;
            }

            foreach (TreeNode node in root.Nodes)
            {
                var result = FindNodeByPredicate(node, predicate);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Cycles forward through predicate matches using the same wrap-around rules as
        /// FindNextNodeByPartOfText. The selection is returned unchanged when it does not satisfy
        /// the predicate.
        /// </summary>
        public static TreeNode FindNextNodeByPredicate(this TreeView tree, Predicate<TreeNode> predicate)
        {
            if (tree == null)
            {
                return null;
            }

            var selected = tree.SelectedNode;
            if (selected == null)
            {
                return FindNodeByPredicate(tree, predicate);
            }

            var allMatching = GetAllMatchingNodes(tree, predicate);
            if ((allMatching != null) && (allMatching.Count > 0))
            {
                for (var i = 0; i < allMatching.Count; ++i)
                {
                    if (allMatching[i] == selected)
                    {
                        if ((i + 1) >= allMatching.Count)
                        {
                            return allMatching[0];
                        }
                        return allMatching[i + 1];
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Steps backwards through predicate matches, wrapping from the first match to the last.
        /// The selection is returned unchanged when it is not in the match list.
        /// </summary>
        public static TreeNode FindPrevNodeByPredicate(this TreeView tree, Predicate<TreeNode> predicate)
        {
            if (tree == null)
            {
                return null;
            }

            var selected = tree.SelectedNode;
            if (selected == null)
            {
                return FindNodeByPredicate(tree, predicate);
            }

            var allMatching = GetAllMatchingNodes(tree, predicate);
            if ((allMatching != null) && (allMatching.Count > 0))
            {
                for (var i = 0; i < allMatching.Count; ++i)
                {
                    if (allMatching[i] == selected)
                    {
                        if (i <= 0)
                        {
                            return allMatching[allMatching.Count - 1];
                        }
                        return allMatching[i - 1];
                    }
                }
            }
            return selected;
        }

        /// <summary>
        /// Evaluates the predicate on every node of every root and returns all hits in pre-order.
        /// Unlike the text overload, there is no blank-input case, so null results come only from
        /// null nodes.
        /// </summary>
        public static List<TreeNode> GetAllMatchingNodes(this TreeView tree, Predicate<TreeNode> predicate)
        {
            if (tree == null)
            {
                return null;
            }

            var result = new List<TreeNode>();
            foreach (var children in tree.Nodes.Cast<TreeNode>().Select(node => GetAllMatchingNodes(node, predicate)).
                Where(children => (children != null) && (children.Count > 0)))
            {
                result.AddRange(children);
            }

            return result;
        }

        /// <summary>
        /// Evaluates the predicate on this node and on every descendant, without stopping at the
        /// first hit, and collects the hits in pre-order.
        /// </summary>
        public static List<TreeNode> GetAllMatchingNodes(this TreeNode root, Predicate<TreeNode> predicate)
        {
            if (root == null)
            {
                return null;
            }

            var result = new List<TreeNode>();
            if (predicate(root))
            {
                result.Add(root);
            }

            foreach (var children in root.Nodes.Cast<TreeNode>().Select(node => GetAllMatchingNodes(node, predicate)).
                Where(children => (children != null) && (children.Count > 0)))
            {
                result.AddRange(children);
            }

            return result;
        }
    }
}
