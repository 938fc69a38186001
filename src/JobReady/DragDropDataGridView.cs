using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace Dalrifen.JobReady
{
  /// <summary>
  /// Grid whose selected rows can be dragged to a new position. Drag starts only from a row that
  /// was already selected, and needs AllowDrop set.
  /// </summary>
  public class DragDropDataGridView : DataGridView 
  {
    private Rectangle DragDropRectangle = Rectangle.Empty;
    private int DragDropSourceIndex;
    private int DragDropCurrentIndex = -1;

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown (e);
      // determine which row to move
      DataGridView.HitTestInfo hti = this.HitTest(e.X, e.Y);

      if (hti.RowIndex > -1 && hti.RowIndex < this.Rows.Count)
      {
        if (this.Rows[hti.RowIndex].Selected == true)
        {
          // set up the initial "no drag" boundaries
          Size dragSize = SystemInformation.DragSize;
          // Rectangle centred on the press point. The drag begins only once the mouse leaves it,
          // so a plain click never starts a drag.
          this.DragDropRectangle = new Rectangle(new Point(e.X-(dragSize.Width/2), e.Y - (dragSize.Height/2)), dragSize);
          // set the source of the drag & drop
          this.DragDropSourceIndex = hti.RowIndex;
        }
        else
        {
          // Pressing an unselected row clears the rectangle, which blocks dragging until a
          // selected row is pressed.
          this.DragDropRectangle = Rectangle.Empty;
        }
      }
      else
      {
        // So does pressing a header or the empty area, so no earlier row is dragged from there.
        this.DragDropRectangle = Rectangle.Empty;
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove (e);
      // only drag if mouse is down and we're not already dragging
      if (this.AllowDrop && (e.Button & MouseButtons.Left) == MouseButtons.Left
          && this.DragDropRectangle != Rectangle.Empty
          && !this.DragDropRectangle.Contains(e.X, e.Y)
          && this.DragDropSourceIndex >= 0 && this.DragDropSourceIndex < this.Rows.Count)
      {
        // The row object itself is the drag payload. OnDragDrop reads it back by type
        // DataGridViewRow.
        this.DoDragDrop(this.Rows[this.DragDropSourceIndex], DragDropEffects.Move);
      }
    }

    protected override void OnDragOver(DragEventArgs drgevent)
    {
      if (this.AllowDrop)
      {
        drgevent.Effect = DragDropEffects.Move;

        Point pOfMouse = new Point(drgevent.X, drgevent.Y);
        // Drag events report screen coordinates, so they are converted before hit testing.
        pOfMouse = this.PointToClient(pOfMouse);

        int newIndex = this.HitTest(pOfMouse.X, pOfMouse.Y).RowIndex;

        // Only the rows whose indicator changed are repainted, so hovering over the same row
        // causes no redraw.
        if (newIndex != this.DragDropCurrentIndex)
        {
          int oldIndex = this.DragDropCurrentIndex;
          this.DragDropCurrentIndex = newIndex;

          // clean up the old indicator
          if (oldIndex != -1)
          {
            this.InvalidateRow(oldIndex);
          }

          // draw new indicator
          if (this.DragDropCurrentIndex != -1)
          {
            this.InvalidateRow(this.DragDropCurrentIndex);
          }
        }
      }

      base.OnDragOver(drgevent);
    }

    protected override void OnDragDrop(DragEventArgs drgevent)
    {
      // clear the drop indicator
      if (this.DragDropCurrentIndex != -1)
      {
        this.InvalidateRow(this.DragDropCurrentIndex);
      }

      // A drop outside any row leaves the current index at -1, and nothing moves.
      if (drgevent.Effect == DragDropEffects.Move && this.DragDropCurrentIndex != -1)
      {
        Point pOfMouse = this.PointToClient(new Point(drgevent.X, drgevent.Y));
        int row_index = this.HitTest(pOfMouse.X, pOfMouse.Y).RowIndex;
        DataGridViewRow droppedRow = drgevent.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
        this.MoveRowToIndex(droppedRow, row_index);
      }

      // Reset after every drop so OnRowPostPaint stops drawing the red line.
      this.DragDropCurrentIndex = -1;
      base.OnDragDrop(drgevent);
    }

    /// <summary>
    /// Moves the row to the given index and selects it. Unbound grids move the grid row. Bound
    /// grids move the data row instead, so the source must be a DataTable whose rows appear as
    /// DataRowView items.
    /// </summary>
    protected internal void MoveRowToIndex(DataGridViewRow row, int index)
    {
      // A row dropped onto the uncommitted new row goes just above it, as the last row.
      if (index != -1 && index == this.NewRowIndex)
      {
        index--;
      }
      if (this.DataSource == null)
      {
        this.Rows.Remove(row);
        this.Rows.Insert(index, row);
        this.Rows[index].Selected = true;
      }
      else
      {
        // Datasource is bound, move the underlying data row
        DataRowView drv = row.DataBoundItem as DataRowView;

        DataRow dr = drv.Row.Table.NewRow();
        // The values are copied into a new DataRow because a row removed from a table cannot be
        // inserted back as the same object.
        dr.ItemArray = drv.Row.ItemArray;

        drv.Row.Table.Rows.Remove(drv.Row);
        drv.Row.Table.Rows.InsertAt(dr, index);
        // Selection runs after the insert, so the grid must already show the bound row at the new
        // index.
        this.Rows[index].Selected = true;
      }
    }

    protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
    {
      base.OnRowPostPaint (e);
      // A red line at the top of the hovered row marks where the dropped row will land.
      if (this.DragDropCurrentIndex > -1 && e.RowIndex == this.DragDropCurrentIndex && this.DragDropCurrentIndex < this.RowCount)
      {
        Pen pen = new Pen(Color.Red, 1.0f);
        e.Graphics.DrawLine(pen, e.RowBounds.Left, e.RowBounds.Top, e.RowBounds.Right, e.RowBounds.Top);
        pen.Dispose();
      }
    }  
  }
}
