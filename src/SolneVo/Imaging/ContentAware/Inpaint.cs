/*
 * Fills the masked pixels of a MaskedImage from coarse to fine. DoInpaint builds a pyramid with
 * MaskedImage.Downsample, then works from the smallest level up. For each level, Prepare sorts the
 * pixels into searched pixels and source patch centres and seeds the estimate and offset field
 * from the level below, and then Search and Vote alternate. Search, Try, Distance and Vote all
 * read the per-level arrays that Prepare replaces, so they must follow Prepare for the same level.
 * The finest estimate is written into the masked pixels of a copy of the input, exposed as Target.
 */
using System;
using System.Collections.Generic;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging.ContentAware
{
    /// <summary>
    /// Fills the masked pixels from the unmasked parts of the same picture: a PatchMatch field of
    /// patch offsets is refined coarse to fine over a pyramid, and each masked pixel is rebuilt by a
    /// weighted vote of the source patches that cover it.
    /// </summary>
    public class Inpaint
    {
        /// <summary>
        /// Scale of the vote weight exp(-distance / Spread): a distance of 0 weighs 1, 2000 weighs
        /// about 0.37, and double.MaxValue underflows to 0.
        /// </summary>
        const double Spread = 2000;

        /// <summary>
        /// Set at the start of each DoInpaint to a copy of the input with a new, all-false mask;
        /// when nothing is masked it stays an unchanged copy.
        /// </summary>
        public MaskedImage Target;

        Random _random;
        int _radius;
        MaskedImage _level;
        Bgra8[,] _estimate;
        Offset[,] _field;
        double[,] _distance;
        bool[,] _active;
        bool[,] _valid;
        List<int> _activeList;
        List<int> _sources;

        public void DoInpaint(MaskedImage input, int radius)
        {
            // A negative radius acts as 0, which gives one-pixel patches. The fixed seed makes
            // runs on the same input repeat the same random choices.
            _radius = Math.Max(0, radius);
            _random = new Random(1);
            var output = (Bgra8[,])input.Image.Clone();
            Target = new MaskedImage(output, new bool[input.Width, input.Height]);
            if (input.HoleDepth() == 0)
            {
                return;
            }

            var pyramid = new List<MaskedImage> { input };
            int side = 2 * _radius + 1;
            // Halve again while the hole is deeper than the radius (taken as at least 1) and the
            // level is at least four patches across. Example: radius 3 gives 7-pixel patches, so a
            // 60 by 40 level with hole depth 5 is halved to 30 by 20, which is not halved again,
            // being under 28 pixels high.
            for (var level = input; level.HoleDepth() > Math.Max(_radius, 1) && Math.Min(level.Width, level.Height) >= 4 * side;)
            {
                pyramid.Add(level = level.Downsample());
            }

            Offset[,] field = null;
            Bgra8[,] estimate = null;
            for (int l = pyramid.Count - 1; l >= 0; l--)
            {
                Prepare(pyramid[l], field, estimate);
                // The coarsest level starts from FillFromBorder and random offsets, so it gets two
                // more rounds. With no source patch at all, the search is skipped and the seeded
                // estimate stands.
                int iterations = l == pyramid.Count - 1 ? 6 : 4;
                for (int i = 0; i < iterations && _sources.Count > 0; i++)
                {
                    Search();
                    Vote();
                }
                field = _field;
                estimate = _estimate;
            }

            // _estimate now belongs to level 0, the input's size. Alpha is set to 255 because a
            // value taken over from a coarser level, or left unvoted, can carry another alpha.
            for (int y = 0; y < input.Height; y++)
            {
                for (int x = 0; x < input.Width; x++)
                {
                    if (!input.Mask[x, y])
                    {
                        continue;
                    }
                    output[x, y] = _estimate[x, y];
                    output[x, y].A = 255;
                }
            }
        }

        void Prepare(MaskedImage level, Offset[,] coarseField, Bgra8[,] coarseEstimate)
        {
            _level = level;
            int w = level.Width, h = level.Height, r = _radius;
            // Summed-area table of the mask: sum[x + 1, y + 1] counts the masked pixels with
            // coordinates up to x and y, so the mask count of any rectangle takes four lookups.
            var sum = new int[w + 1, h + 1];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    sum[x + 1, y + 1] = sum[x, y + 1] + sum[x + 1, y] - sum[x, y] + (level.Mask[x, y] ? 1 : 0);
                }
            }

            _active = new bool[w, h];
            _valid = new bool[w, h];
            _activeList = new List<int>();
            _sources = new List<int>();
            var loose = new List<int>();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int x0 = Math.Max(x - r, 0), y0 = Math.Max(y - r, 0), x1 = Math.Min(x + r + 1, w), y1 = Math.Min(y + r + 1, h);
                    bool masked = sum[x1, y1] - sum[x0, y1] - sum[x1, y0] + sum[x0, y0] > 0;
                    if (masked)
                    {
                        _active[x, y] = true;
                        _activeList.Add(x + y * w);
                    }
                    else if (x >= r && y >= r && x + r < w && y + r < h)
                    {
                        _sources.Add(x + y * w);
                    }
                    else
                    {
                        loose.Add(x + y * w);
                    }
                }
            }
            // Patches cut by the border serve only when no whole patch is free of the mask.
            if (_sources.Count == 0)
            {
                _sources = loose;
            }
            foreach (int s in _sources)
            {
                _valid[s % w, s / w] = true;
            }

            _estimate = (Bgra8[,])level.Image.Clone();
            if (coarseEstimate == null)
            {
                FillFromBorder();
            }
            else
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        if (level.Mask[x, y])
                        {
                            _estimate[x, y] = coarseEstimate[Math.Min(x / 2, coarseEstimate.GetLength(0) - 1), Math.Min(y / 2, coarseEstimate.GetLength(1) - 1)];
                        }
                    }
                }
            }

            _field = new Offset[w, h];
            _distance = new double[w, h];
            // With no source, the field stays all (0, 0) with every distance 0, and no search
            // follows. A finer level then finds the doubled offsets invalid, since active pixels
            // are never sources, and draws random ones.
            if (_sources.Count == 0)
            {
                return;
            }
            foreach (int p in _activeList)
            {
                int x = p % w, y = p / w;
                if (coarseField != null)
                {
                    var o = coarseField[Math.Min(x / 2, coarseField.GetLength(0) - 1), Math.Min(y / 2, coarseField.GetLength(1) - 1)];
                    // The coarse offset, doubled to this scale, is kept when it still lands on a
                    // source centre. Its distance stays 0 until the next Search measures it, while
                    // a random offset gets MaxValue.
                    if (IsSource(x + 2 * o.U, y + 2 * o.V))
                    {
                        _field[x, y] = new Offset { U = 2 * o.U, V = 2 * o.V };
                        continue;
                    }
                }
                int s = _sources[_random.Next(_sources.Count)];
                _field[x, y] = new Offset { U = s % w - x, V = s / w - y };
                _distance[x, y] = double.MaxValue;
            }
            // A finer level starts from the coarser field voted with its own sharper pixels.
            if (coarseField != null)
            {
                // Because of those distances, inherited offsets weigh 1 in this vote and random
                // ones weigh 0. A pixel with no inherited offset near it keeps its copied coarse
                // value.
                Vote();
            }
        }

        /// <summary>
        /// A first guess for the coarsest level: masked pixels take the mean of their known
        /// neighbours, ring by ring from the border of the hole inwards.
        /// </summary>
        void FillFromBorder()
        {
            int w = _level.Width, h = _level.Height;
            var known = new bool[w, h];
            var pending = new List<int>();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (!(known[x, y] = !_level.Mask[x, y]))
                    {
                        pending.Add(x + y * w);
                    }
                }
            }

            while (pending.Count > 0)
            {
                var ring = new List<(int, Bgra8)>();
                var rest = new List<int>();
                foreach (int p in pending)
                {
                    int x = p % w, y = p / w, r = 0, g = 0, b = 0, n = 0;
                    for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, h - 1); ny++)
                    {
                        for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, w - 1); nx++)
                        {
                            if (!known[nx, ny])
                            {
                                continue;
                            }
                            var c = _estimate[nx, ny];
                            r += c.R;
                            g += c.G;
                            b += c.B;
                            n++;
                        }
                    }
                    if (n == 0)
                    {
                        rest.Add(p);
                    }
                    else
                    {
                        ring.Add((p, new Bgra8 { R = (byte)(r / n), G = (byte)(g / n), B = (byte)(b / n), A = 255 }));
                    }
                }
                // Progress stops only when no known pixel exists at all, that is, when the whole
                // level is masked; those pixels keep the level's own values.
                if (ring.Count == 0)
                {
                    return;
                }
                // Colours are applied only after the whole ring is computed, so a pixel filled in
                // this round feeds others only in the next. Example: a 3 by 3 hole fills its eight
                // outer pixels first and its centre second.
                foreach (var (p, c) in ring)
                {
                    _estimate[p % w, p / w] = c;
                    known[p % w, p / w] = true;
                }
                pending = rest;
            }
        }

        bool IsSource(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _level.Width && y < _level.Height && _valid[x, y];
        }

        /// <summary>
        /// Mean squared colour difference between the current estimate's patch at (px, py) and the
        /// source patch at (sx, sy), over the pixels that both have inside the picture.
        /// </summary>
        double Distance(int px, int py, int sx, int sy)
        {
            int w = _level.Width, h = _level.Height, r = _radius, n = 0;
            long total = 0;
            var source = _level.Image;
            for (int dy = -r; dy <= r; dy++)
            {
                int ty = py + dy, uy = sy + dy;
                if (ty < 0 || uy < 0 || ty >= h || uy >= h)
                {
                    continue;
                }
                for (int dx = -r; dx <= r; dx++)
                {
                    int tx = px + dx, ux = sx + dx;
                    if (tx < 0 || ux < 0 || tx >= w || ux >= w)
                    {
                        continue;
                    }
                    var a = _estimate[tx, ty];
                    var b = source[ux, uy];
                    int dr = a.R - b.R, dg = a.G - b.G, db = a.B - b.B;
                    total += dr * dr + dg * dg + db * db;
                    n++;
                }
            }
            // The channels' squared differences are summed, not averaged per channel. Example: one
            // pixel off by 10 in red in a 25-pixel patch gives 100 / 25 = 4. Pairs that fall
            // outside the picture are left out, and no overlap at all gives MaxValue.
            return n == 0 ? double.MaxValue : (double)total / n;
        }

        /// <summary>
        /// PatchMatch: a forward and a backward pass of propagation from the neighbours already
        /// visited, each followed by a random search in shrinking windows around the best match.
        /// </summary>
        void Search()
        {
            int w = _level.Width, h = _level.Height;
            foreach (int p in _activeList)
            {
                int x = p % w, y = p / w;
                // Vote has changed the estimate since these distances were taken, so each is
                // measured again before new candidates are compared with it.
                _distance[x, y] = Distance(x, y, x + _field[x, y].U, y + _field[x, y].V);
            }
            for (int pass = 0; pass < 2; pass++)
            {
                // The forward pass walks the row-ordered list and copies offsets from the left and
                // upper neighbours, which were visited just before; the backward pass walks it in
                // reverse and looks right and down.
                int step = pass == 0 ? 1 : -1;
                for (int i = pass == 0 ? 0 : _activeList.Count - 1; i >= 0 && i < _activeList.Count; i += step)
                {
                    int x = _activeList[i] % w, y = _activeList[i] / w;
                    int nx = x - step, ny = y - step;
                    if (nx >= 0 && nx < w && _active[nx, y])
                    {
                        Try(x, y, _field[nx, y]);
                    }
                    if (ny >= 0 && ny < h && _active[x, ny])
                    {
                        Try(x, y, _field[x, ny]);
                    }
                    // Random tries around the current best, in windows halving from the larger
                    // side down to 1. Example: width 100 gives spans 100, 50, 25, 12, 6, 3 and 1,
                    // seven tries, each centred on any better match just found.
                    for (int span = Math.Max(w, h); span >= 1; span /= 2)
                    {
                        var best = _field[x, y];
                        Try(x, y, new Offset { U = best.U + _random.Next(-span, span + 1), V = best.V + _random.Next(-span, span + 1) });
                    }
                }
            }
        }

        void Try(int x, int y, Offset o)
        {
            int sx = x + o.U, sy = y + o.V;
            // Offsets onto anything but a source centre are dropped. Only a strictly smaller
            // distance replaces the current one, so a tie keeps the older offset.
            if (!IsSource(sx, sy))
            {
                return;
            }
            double d = Distance(x, y, sx, sy);
            if (d < _distance[x, y])
            {
                _distance[x, y] = d;
                _field[x, y] = o;
            }
        }

        /// <summary>
        /// Each masked pixel becomes the weighted mean of what the patches covering it propose;
        /// a closer match weighs more.
        /// </summary>
        void Vote()
        {
            int w = _level.Width, h = _level.Height, r = _radius;
            var source = _level.Image;
            foreach (int p in _activeList)
            {
                int x = p % w, y = p / w;
                if (!_level.Mask[x, y])
                {
                    continue;
                }
                double r0 = 0, g0 = 0, b0 = 0, total = 0;
                // Every pixel within r of a masked pixel is itself active, so each patch covering
                // (x, y) has a searched offset. The patch at (px, py) maps (x, y) to (x + U, y +
                // V), which lies inside its source patch and so is never masked.
                for (int py = Math.Max(y - r, 0); py <= Math.Min(y + r, h - 1); py++)
                {
                    for (int px = Math.Max(x - r, 0); px <= Math.Min(x + r, w - 1); px++)
                    {
                        int sx = x + _field[px, py].U, sy = y + _field[px, py].V;
                        if (sx < 0 || sy < 0 || sx >= w || sy >= h)
                        {
                            continue;
                        }
                        double weight = Math.Exp(-_distance[px, py] / Spread);
                        var c = source[sx, sy];
                        r0 += weight * c.R;
                        g0 += weight * c.G;
                        b0 += weight * c.B;
                        total += weight;
                    }
                }
                // When every weight is 0, because all distances are infinite, the pixel keeps its
                // previous estimate; the + 0.5 rounds to nearest.
                if (total > 0)
                {
                    _estimate[x, y] = new Bgra8 { R = (byte)(r0 / total + 0.5), G = (byte)(g0 / total + 0.5), B = (byte)(b0 / total + 0.5), A = 255 };
                }
            }
        }
    }
}
