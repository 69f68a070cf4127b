/*
 * Places a one-cell object on the hex grid. It can search for a free default cell, and on drop it
 * snaps to the nearest cell face, or returns to its pre-drag position when that cell is already
 * taken.
 */
using GridFramework.Extensions.Nearest;
using GridFramework.Grids;
using UnityEngine;

public class SingleCellObjectBehaviour : BaseGameObjectBehaviuor
{ 
    // Default
    public override bool PlaceOnDefaultPosition()
    {
        HexGrid grid = GameManager.GetInstance().gameGrid;
        // need to find empty cell
        for (int i = (int)GameConstants.gridTopLeft.x + 1; i <= (int)GameConstants.gridBottomRight.x; i++)
        {
            for (int j = (int)GameConstants.gridTopLeft.z + 1; j >= (int)GameConstants.gridBottomRight.z; j--)
            {
                if (!GameUtility.HasObjectAtPosition(grid.HerringDownToWorld(new Vector3(i, j, 0)), gameObject))
                {
                    transform.position = grid.HerringDownToWorld(new Vector3(i, j, 0));
                    return true;
                }
            }
        }
        return false;
    }
    public override void Drop()
    {
        var grid = GameManager.GetInstance().gameGrid;
        var position = grid.NearestFace(transform.position);

        if (!GameUtility.HasObjectAtPosition(position, gameObject))
        {
            // The snapped position keeps the face's x and z but forces y to 0.
            transform.position = new Vector3(position.x, 0, position.z);
        }
        else
        {
            transform.position = _beforeDragPosition;
        }
    }
}
