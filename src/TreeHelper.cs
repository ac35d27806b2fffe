/*
 * Walks a graph given only a start node and a neighbour function, using explicit stacks instead of
 * recursion. Both walkers are lazy iterators, so the work happens only as the caller enumerates.
 * One yields nodes in depth-first order. The other yields the current path from the start while
 * the search branches and reaches dead ends.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections;

namespace Telvozo.MyFamilyTree
{
    internal static class TreeHelper
    {
        internal static IEnumerable<T> DepthFirstTraversal<T>(T start, Func<T, IEnumerable<T>> getNeighbours)
        {
            Stack<T> stack = new Stack<T>();
            stack.Push(start);

            HashSet<T> visited = new HashSet<T>();
            while (stack.Count > 0)
            {
                T node = stack.Pop();
                // A node is marked when it is popped, not when it is pushed; the visited check
                // happens when its neighbours are filtered.
                visited.Add(node);
                yield return node;

                IEnumerable<T> unvisitedNeighbours =
                    from neighbour in getNeighbours(node)
                    where !visited.Contains(neighbour)
                    select neighbour;

                // Reversing makes the first neighbour the last one pushed, so it is popped first
                // and getNeighbours' order is kept.
                foreach (T unvisitedNeighbour in unvisitedNeighbours.Reverse())
                {
                    stack.Push(unvisitedNeighbour);
                }
            }
        }

        internal static IEnumerable<IEnumerable<T>> DepthFirstSearchPaths<T>(T start, Func<T, IEnumerable<T>> getNeighbours)
        {
            Stack<T> stack = new Stack<T>();
            stack.Push(start);
            Stack<T> path = new Stack<T>();
            Stack<T> visited = new Stack<T>();
            while (stack.Count > 0)
            {
                T node = stack.Pop();
                // Drops path entries that visited no longer holds, so after a dead end trims
                // visited, the path shrinks to match.
                path.TrimTo(visited.Contains);
                path.Push(node);
                visited.Push(node);

                IEnumerable<T> unvisitedNeighbours =
                    from neighbour in getNeighbours(node)
                    where !visited.Contains(neighbour)
                    select neighbour;

                bool foundTarget = false;
                foreach (T unvisitedNeighbour in unvisitedNeighbours.Reverse())
                {
                    stack.Push(unvisitedNeighbour);
                    if (foundTarget) { continue; }
                    // The same live path Stack is yielded every time. It enumerates newest node
                    // first and keeps changing, so a caller must copy it to keep it.
                    yield return path;
                    // Once a neighbour equal to start has been pushed, the remaining neighbours
                    // are still pushed but yield no path.
                    foundTarget = start.Equals(unvisitedNeighbour);
                }

                if (unvisitedNeighbours.Any()) { continue; }

                yield return path;
                foundTarget = false;
                // At a dead end, visited is popped until its top equals start, which stays. The
                // popped nodes become visitable again on other branches.
                visited.TrimTo(target => foundTarget |= start.Equals(target));
            }
        }

        /// <summary>
        /// Pops entries from the top until the top one meets the condition (it stays) or the
        /// stack is empty.
        /// </summary>
        private static void TrimTo<T>(this Stack<T> stack, Func<T, bool> condition)
        {
            // Count is checked first so Peek, which throws on an empty stack, is never called
            // there.
            while (stack.Count > 0 && !condition(stack.Peek()))
            {
                stack.Pop();
            }
        }
    }
}
