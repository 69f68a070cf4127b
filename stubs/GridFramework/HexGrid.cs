// Stand-in for Grid Framework's hex grid: a lattice of hexes whose flat sides face ±x, so that
// neighbouring centres sit two small radii apart at 0°, 60°, … 300°. Cell (0, 0) is at the origin.
using System;
using UnityEngine;

namespace GridFramework.Grids
{
    public class HexGrid : MonoBehaviour
    {
        public enum CoordinateSystem
        {
            Cube
        }

        // From a cell's centre to the middle of its sides; the scene sets it.
        public float smallRadius = 1;

        float RowHeight { get { return smallRadius * (float)Math.Sqrt(3); } }

        /// <summary>
        /// The world centre of the cell at column x, row y in herringbone coordinates, where odd rows
        /// are shifted half a cell along x.
        /// </summary>
        public Vector3 HerringDownToWorld(Vector3 herring)
        {
            int column = (int)Math.Round(herring.x), row = (int)Math.Round(herring.y);
            return new Vector3(column * 2 * smallRadius + (Math.Abs(row) % 2) * smallRadius, 0, row * RowHeight);
        }

        /// <summary>
        /// The world centre of the cell nearest to the point.
        /// </summary>
        internal Vector3 NearestCentre(Vector3 point)
        {
            int nearestRow = (int)Math.Round(point.z / RowHeight);
            Vector3 best = Vector3.zero;
            float bestDistance = float.MaxValue;
            for (int row = nearestRow - 1; row <= nearestRow + 1; row++)
            {
                float shift = (Math.Abs(row) % 2) * smallRadius;
                int column = (int)Math.Round((point.x - shift) / (2 * smallRadius));
                Vector3 centre = HerringDownToWorld(new Vector3(column, row, 0));
                float distance = (centre.x - point.x) * (centre.x - point.x) + (centre.z - point.z) * (centre.z - point.z);
                if (distance < bestDistance)
                {
                    best = centre;
                    bestDistance = distance;
                }
            }
            return best;
        }
    }
}

namespace GridFramework.Extensions
{
    public static class HexGridExtensions
    {
        public static Vector3 NearestCell(this GridFramework.Grids.HexGrid grid, Vector3 point, GridFramework.Grids.HexGrid.CoordinateSystem system)
        {
            return grid.NearestCentre(point);
        }
    }
}

namespace GridFramework.Extensions.Nearest
{
    public static class HexGridNearestExtensions
    {
        public static Vector3 NearestFace(this GridFramework.Grids.HexGrid grid, Vector3 point)
        {
            return grid.NearestCentre(point);
        }
    }
}
