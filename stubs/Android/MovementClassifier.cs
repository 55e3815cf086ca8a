// Stand-in for the pose-model plugin's Java class posenet.MovementClassifier, which on a phone runs the
// PoseNet TFLite model on the camera picture. Here the picture holds marker pixels instead of people
// (see "Camera and pose model" in DESIGN.md): each body part is a small group of pixels with blue 255,
// red part index + 1 and green round(score * 255). The stand-in finds them and answers with the
// tensors the model would give for those keypoints, then tells the game through UnitySendMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Android
{
    [JavaClass("posenet.MovementClassifier")]
    public class MovementClassifier
    {
        const int OutputStride = 16;
        const int NumParts = 17;

        /// <summary>PoseNet's 16 parent-to-child edges (part indices), in model order, as PoseNet.PoseChain in src/.</summary>
        static readonly (int parent, int child)[] Edges =
        {
            (0, 1), (1, 3), (0, 2), (2, 4), (0, 5), (5, 7), (7, 9), (5, 11),
            (11, 13), (13, 15), (0, 6), (6, 8), (8, 10), (6, 12), (12, 14), (14, 16)
        };

        /// <summary>Pixels of one part at most this far apart (in rows and in columns) belong to one cluster.</summary>
        const int ClusterReach = 2;

        readonly string callbackObject;
        readonly int width, height, rows, cols;
        float[] heatmap, offset, forward, backward;

        /// <summary>One connected group of marker pixels of one part.</summary>
        class Cluster
        {
            public int part;
            public Vector2 position;
            public float score;
        }

        public MovementClassifier(string callbackObject, int width, int height)
        {
            this.callbackObject = callbackObject;
            this.width = width;
            this.height = height;
            rows = (height + OutputStride - 1) / OutputStride;
            cols = (width + OutputStride - 1) / OutputStride;
            Clear();
        }

        /// <summary>
        /// Reads one model input (width x height x 3 floats, rows top to bottom, each v / 127.5 - 1) and
        /// fills the output tensors; then sends PoseAnalyzeSuccess, or AnalyzeFail on a wrong length.
        /// </summary>
        public void analyzePose(float[] input)
        {
            int expected = width * height * 3;
            if (input == null || input.Length != expected)
            {
                string got = input == null ? "no input" : "input of " + input.Length + " floats";
                UnityPlayer.UnitySendMessage(callbackObject, "AnalyzeFail",
                    "{\"status\":\"fail\",\"result\":\"" + got + ", expected " + expected + "\"}");
                return;
            }

            Clear();
            foreach (Cluster[] person in FindPeople(FindClusters(input)))
                WritePerson(person);
            UnityPlayer.UnitySendMessage(callbackObject, "PoseAnalyzeSuccess", "{\"status\":\"success\",\"result\":[]}");
        }

        /// <summary>[1, rows, cols, 17]: the part's score at its cell.</summary>
        public float[] getHeatmap() => heatmap;

        /// <summary>[1, rows, cols, 34]: y in channel k, x in k + 17, the part's position minus its cell times 16.</summary>
        public float[] getOffset() => offset;

        /// <summary>[1, rows, cols, 32]: at the parent's cell, child minus parent (y in e, x in e + 16).</summary>
        public float[] getForward() => forward;

        /// <summary>[1, rows, cols, 32]: at the child's cell, parent minus child (y in e, x in e + 16).</summary>
        public float[] getBackward() => backward;

        void Clear()
        {
            heatmap = new float[rows * cols * NumParts];
            offset = new float[rows * cols * NumParts * 2];
            forward = new float[rows * cols * Edges.Length * 2];
            backward = new float[rows * cols * Edges.Length * 2];
        }

        static int Colour(float f) => (int)Math.Round((f + 1f) * 127.5f);

        /// <summary>
        /// Splits each part's marker pixels into clusters (pixels of the part within ClusterReach of each
        /// other), each with its mean position (x = column, y = row) and mean score.
        /// </summary>
        List<Cluster>[] FindClusters(float[] input)
        {
            var partAt = new int[width * height];
            var scoreAt = new float[width * height];
            for (int i = 0; i < partAt.Length; i++)
            {
                partAt[i] = -1;
                int red = Colour(input[i * 3]), green = Colour(input[i * 3 + 1]), blue = Colour(input[i * 3 + 2]);
                if (blue == 255 && red >= 1 && red <= NumParts)
                {
                    partAt[i] = red - 1;
                    scoreAt[i] = Math.Clamp(green, 0, 255) / 255f;
                }
            }

            var clusters = new List<Cluster>[NumParts];
            for (int k = 0; k < NumParts; k++) clusters[k] = new List<Cluster>();
            var taken = new bool[partAt.Length];
            var pending = new Stack<int>();
            for (int start = 0; start < partAt.Length; start++)
            {
                if (partAt[start] < 0 || taken[start]) continue;
                int part = partAt[start];
                double sumX = 0, sumY = 0, sumScore = 0;
                int count = 0;
                taken[start] = true;
                pending.Push(start);
                while (pending.Count > 0)
                {
                    int i = pending.Pop();
                    int row = i / width, col = i % width;
                    sumX += col; sumY += row; sumScore += scoreAt[i]; count++;
                    for (int r = Math.Max(row - ClusterReach, 0); r <= Math.Min(row + ClusterReach, height - 1); r++)
                        for (int c = Math.Max(col - ClusterReach, 0); c <= Math.Min(col + ClusterReach, width - 1); c++)
                        {
                            int j = r * width + c;
                            if (partAt[j] == part && !taken[j])
                            {
                                taken[j] = true;
                                pending.Push(j);
                            }
                        }
                }
                clusters[part].Add(new Cluster
                {
                    part = part,
                    position = new Vector2((float)(sumX / count), (float)(sumY / count)),
                    score = (float)(sumScore / count)
                });
            }
            return clusters;
        }

        /// <summary>
        /// Tells people apart: each nose cluster starts a person (with no nose seen, each cluster of the
        /// first part seen does). Then, edge by edge along the skeleton from the nose outwards, each
        /// person takes the nearest free cluster of the child part, measured from the person's parent
        /// part (or its nearest ancestor the person has; failing that, the cluster that started it);
        /// the closest person-cluster pairs are matched first. A person has at most one cluster a part;
        /// clusters left over are ignored. This holds when people stand apart.
        /// </summary>
        static List<Cluster[]> FindPeople(List<Cluster>[] clusters)
        {
            var people = new List<Cluster[]>();
            int seedPart = Array.FindIndex(clusters, c => c.Count > 0);
            if (seedPart < 0) return people;
            foreach (Cluster seed in clusters[seedPart])
            {
                var person = new Cluster[NumParts];
                person[seedPart] = seed;
                people.Add(person);
            }

            var parentOf = new int[NumParts];
            for (int k = 0; k < NumParts; k++) parentOf[k] = -1;
            foreach (var (parent, child) in Edges) parentOf[child] = parent;

            foreach (var (_, child) in Edges)
            {
                if (child == seedPart || clusters[child].Count == 0) continue;
                var pairs = new List<(float distance, int person, int cluster)>();
                for (int p = 0; p < people.Count; p++)
                {
                    Vector2 anchor = people[p][seedPart].position;
                    for (int a = parentOf[child]; a >= 0; a = parentOf[a])
                        if (people[p][a] != null) { anchor = people[p][a].position; break; }
                    for (int c = 0; c < clusters[child].Count; c++)
                        pairs.Add((Vector2.Distance(anchor, clusters[child][c].position), p, c));
                }
                pairs.Sort((x, y) => x.distance.CompareTo(y.distance));
                var used = new bool[clusters[child].Count];
                foreach (var (_, p, c) in pairs)
                {
                    if (used[c] || people[p][child] != null) continue;
                    people[p][child] = clusters[child][c];
                    used[c] = true;
                }
            }
            return people;
        }

        /// <summary>Writes one person's seen parts into the tensors; a later person overwrites an earlier one in a shared cell.</summary>
        void WritePerson(Cluster[] person)
        {
            for (int k = 0; k < NumParts; k++)
            {
                if (person[k] == null) continue;
                var (row, col) = CellOf(person[k].position);
                heatmap[(row * cols + col) * NumParts + k] = person[k].score;
                offset[(row * cols + col) * NumParts * 2 + k] = person[k].position.y - row * OutputStride;
                offset[(row * cols + col) * NumParts * 2 + k + NumParts] = person[k].position.x - col * OutputStride;
            }

            int channels = Edges.Length * 2;
            for (int e = 0; e < Edges.Length; e++)
            {
                Cluster parent = person[Edges[e].parent], child = person[Edges[e].child];
                if (parent == null || child == null) continue;
                Vector2 down = child.position - parent.position;
                var (pRow, pCol) = CellOf(parent.position);
                forward[(pRow * cols + pCol) * channels + e] = down.y;
                forward[(pRow * cols + pCol) * channels + e + Edges.Length] = down.x;
                var (cRow, cCol) = CellOf(child.position);
                backward[(cRow * cols + cCol) * channels + e] = -down.y;
                backward[(cRow * cols + cCol) * channels + e + Edges.Length] = -down.x;
            }
        }

        /// <summary>round(pos / 16), halves up as the decoder rounds, clamped to the grid.</summary>
        (int row, int col) CellOf(Vector2 position) =>
            (Math.Clamp((int)Math.Floor(position.y / OutputStride + 0.5f), 0, rows - 1),
             Math.Clamp((int)Math.Floor(position.x / OutputStride + 0.5f), 0, cols - 1));
    }
}
