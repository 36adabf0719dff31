/*
 * In arcade mode, turns a plate cell into a normal cell, or a double plate into a single plate. It
 * then animates the removed plate flying to the plate counter, where ArcadeHandler updates the
 * remaining target. The cell grid is the static cellMatrix, which other handlers share.
 */
using cookiestar;
using cookiestar.models;
using System.Collections;
using UnityEngine;

public class CellEventHandler : MonoBehaviour
{
    /// <summary>
    /// Seconds for a removed plate's flight. RemovePlate waits 1/50 of it, then flies for 49/50.
    /// </summary>
    public static readonly float removeDuration = 8f;
    public GameObject plateGameObject;
    public ArcadeHandler arcadeHandler;

    public static readonly float epsilon = 0.1f;

    public static Cell[,] cellMatrix;

    /// <summary>
    /// Draw order given to the flying plate copy so it appears above the board.
    /// </summary>
    private int sortingOrder = 6;

    private Vector3 plateScale = new Vector3(0.5f, 0.5f, 1f);

    public void RemoveCell(int rowIndex, int colIndex, bool fireMagic = false)
    {
        // Other game modes leave the cell unchanged.
        if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE))
        {
            if (cellMatrix[rowIndex, colIndex].GetCellType().Equals(Cell.plate))
            {
                cellMatrix[rowIndex, colIndex].SetCellType(Cell.normal);
                // The parity selects one of two tile variants. For row 1, column 2 with 8 columns:
                // 1·9 + 2 + 1 = 12, which gives variant 0.
                int bgType = rowIndex * (InitGamePlay.col + 1) + colIndex + 1;
                GameObject cellObj = InitGamePlay.initGamePlay.CreateCell(bgType % 2,
                    cellMatrix[rowIndex, colIndex].GetGameObject().transform.localPosition);
                Cell cell = new Cell(cellObj, Cell.normal);
                // The replacement normal tile is created hidden.
                cell.GetGameObject().GetComponent<Renderer>().enabled = false;
                // The old cell is passed before its slot is overwritten. The coroutine animates
                // the removed plate while the matrix already holds the new cell.
                StartCoroutine(RemovePlate(cellMatrix[rowIndex, colIndex], InitGamePlay.PLATE_INDEX, removeDuration, fireMagic));
                cellMatrix[rowIndex, colIndex] = cell;
            } else if (cellMatrix[rowIndex, colIndex].GetCellType().Equals(Cell.platex2))
            {
                cellMatrix[rowIndex, colIndex].SetCellType(Cell.plate);
                // A double plate leaves a visible single plate behind, so it takes two removals to
                // clear.
                GameObject cellObj = InitGamePlay.initGamePlay.CreateCell(InitGamePlay.PLATE_INDEX,
                    cellMatrix[rowIndex, colIndex].GetGameObject().transform.localPosition);
                Cell cell = new Cell(cellObj, Cell.plate);
                StartCoroutine(RemovePlate(cellMatrix[rowIndex, colIndex], InitGamePlay.PLATEX2_INDEX, removeDuration, fireMagic));
                cellMatrix[rowIndex, colIndex] = cell;
            }
        }
    }

    private IEnumerator RemovePlate(Cell cell, int type, float t, bool fireMagic = false)
    {
        GameObject obj = cell.GetGameObject();

        // While a magic explosion is running, the plate waits two explosion durations before
        // moving.
        if (ItemEventHandler.fireMagic) {
            yield return new WaitForSeconds(2 * ItemEventHandler.explodeMagicDuration);
        }
        
        if (obj != null)
        {
            // The count drops at once, but the counter label changes only through
            // HandleCollectPlate after the flight.
            arcadeHandler.UpdateNumberPlateRemain();
            
            GameObject tmpObj = InitGamePlay.initGamePlay.CreateCell(type,
                obj.transform.localPosition);

            tmpObj.GetComponent<Renderer>().sortingOrder = sortingOrder;

            obj.GetComponent<Renderer>().enabled = false;

            Animator animator = tmpObj.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("removed", true);
                SoundController.sound.ResolveImpediment();
            }

            // With t = 8: a 0.16 s pause, a shrink to half size over 4 s, and a 7.84 s flight.
            yield return new WaitForSeconds(t / 50);
            StartCoroutine(Common.ScaleLocalObject(tmpObj, plateScale, t / 2, epsilon));
            yield return StartCoroutine(Common.MoveObject(tmpObj, plateGameObject.transform.position,
                (49 * t / 50), epsilon));
            Destroy(tmpObj);

            arcadeHandler.HandleCollectPlate();
        }

        yield return null;
    }
}
