// Stand-in for the EnhancedScroller asset (EnhancedUI.EnhancedScroller): a small working list that
// asks its delegate for the rows, stacks them by their sizes and recycles the cells on reload.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        internal EnhancedScrollerCellView prefab;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        readonly List<EnhancedScrollerCellView> shown = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public void ReloadData()
        {
            foreach (EnhancedScrollerCellView cell in shown) cell.gameObject.SetActive(false);
            recycled.AddRange(shown);
            shown.Clear();
            float offset = 0;
            // Every row gets a cell and a position here, however many rows there are. The
            // EnhancedScroller asset makes cells only for the rows inside its viewport and reuses
            // them as it scrolls.
            for (int i = 0; i < Delegate.GetNumberOfCells(this); i++)
            {
                EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                cell.transform.localPosition = new Vector3(0, -offset, 0);
                offset += Delegate.GetCellViewSize(this, i);
                shown.Add(cell);
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cell = recycled.Find(c => c.prefab == cellPrefab);
            if (cell) recycled.Remove(cell);
            else
            {
                cell = Instantiate(cellPrefab);
                cell.prefab = cellPrefab;
                cell.transform.parent = transform;
            }
            cell.gameObject.SetActive(true);
            return cell;
        }
    }
}
