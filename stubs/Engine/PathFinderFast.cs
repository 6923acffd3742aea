// Stand-in for the PathFinderFast A* library (namespace Algorithms): A* over the byte grid that MapManager builds.
// grid[x,y] == 0 blocks, any other value is the cost of stepping onto that cell. 8-way moves; a diagonal step is
// taken only when both cells beside it are open (no cutting past a wall's corner). FindPath gives null when there is
// no path, else the nodes from the end back to the start, start included.
using System;
using System.Collections.Generic;

namespace Algorithms
{
    public struct Point
    {
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Point && (Point)obj == this; }
        public override int GetHashCode() { return (X * 397) ^ Y; }
        public override string ToString() { return "(" + X + "," + Y + ")"; }
    }

    public struct PathFinderNode
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class PathFinderFast
    {
        static readonly int[] DX = { 1, 0, -1, 0, 1, 1, -1, -1 };
        static readonly int[] DY = { 0, 1, 0, -1, 1, -1, 1, -1 };
        const int Straight = 10, Diagonal = 14;

        readonly byte[,] grid;
        readonly int width, height;

        public PathFinderFast(byte[,] grid)
        {
            this.grid = grid;
            width = grid.GetLength(0);
            height = grid.GetLength(1);
        }

        public List<PathFinderNode> FindPath(Point start, Point end)
        {
            if (!Inside(start.X, start.Y) || !Inside(end.X, end.Y) || grid[end.X, end.Y] == 0) return null;

            int count = width * height;
            var cost = new int[count];
            var parent = new int[count];
            var closed = new bool[count];
            for (int i = 0; i < count; i++) cost[i] = int.MaxValue;

            int startIndex = start.X * height + start.Y, endIndex = end.X * height + end.Y;
            cost[startIndex] = 0;
            parent[startIndex] = startIndex;
            var open = new PriorityQueue<int, int>();
            open.Enqueue(startIndex, Estimate(start.X, start.Y, end));

            while (open.TryDequeue(out int cur, out _))
            {
                if (closed[cur]) continue;
                closed[cur] = true;
                if (cur == endIndex) return Trace(parent, endIndex);

                int cx = cur / height, cy = cur % height;
                for (int d = 0; d < 8; d++)
                {
                    int nx = cx + DX[d], ny = cy + DY[d];
                    if (!Inside(nx, ny) || grid[nx, ny] == 0) continue;
                    if (d >= 4 && (grid[nx, cy] == 0 || grid[cx, ny] == 0)) continue;
                    int next = nx * height + ny;
                    if (closed[next]) continue;
                    int newCost = cost[cur] + grid[nx, ny] * (d < 4 ? Straight : Diagonal);
                    if (newCost >= cost[next]) continue;
                    cost[next] = newCost;
                    parent[next] = cur;
                    open.Enqueue(next, newCost + Estimate(nx, ny, end));
                }
            }
            return null;
        }

        bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }

        // Octile distance: admissible while every open cell costs at least 1.
        static int Estimate(int x, int y, Point end)
        {
            int dx = Math.Abs(x - end.X), dy = Math.Abs(y - end.Y);
            return Straight * Math.Max(dx, dy) + (Diagonal - Straight) * Math.Min(dx, dy);
        }

        List<PathFinderNode> Trace(int[] parent, int index)
        {
            var path = new List<PathFinderNode>();
            while (true)
            {
                path.Add(new PathFinderNode { X = index / height, Y = index % height });
                if (parent[index] == index) return path;
                index = parent[index];
            }
        }
    }
}
