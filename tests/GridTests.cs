/*
 * TestGrid puts a DragDropDataGridView on a shown form and exposes its protected mouse and
 * row-moving members, so the tests can drive it without real input. The tests cover reordering
 * unbound and DataTable-bound rows with the moved row selected, clearing of the pending drag,
 * reading the hovered button, and painting buttons only in selected rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dalrifen;
using Dalrifen.JobReady;
using Xunit;

namespace Dalrifen.Tests
{
  /// <summary>
  /// Grid that reaches the protected members a user's mouse would call.
  /// </summary>
  public class TestGrid : DragDropDataGridView
  {
    /// <summary>
    /// Showing the form gives the grid a handle and a real size, which the display rectangles and
    /// DrawToBitmap used by the tests rely on.
    /// </summary>
    public Form Form = new Form();

    public TestGrid()
    {
      this.Dock = DockStyle.Fill;
      this.Form.Controls.Add(this);
      this.Form.Show();
    }

    public void MoveRow(int from, int to)
    {
      this.MoveRowToIndex(this.Rows[from], to);
    }

    public void Press(int x, int y)
    {
      this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    public void MoveAndClick(int column, int row, int x)
    {
      // The click event carries no coordinates, so the pointer position is supplied first as a
      // move within the cell at x, y = 5.
      this.OnCellMouseMove(new DataGridViewCellMouseEventArgs(column, row, x, 5, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0)));
      this.ClickCell(column, row);
    }

    public void ClickCell(int column, int row)
    {
      this.OnCellClick(new DataGridViewCellEventArgs(column, row));
    }
  }

  public class GridTests
  {
    [Fact]
    public void UnboundGridMovesAndSelectsRow()
    {
      TestGrid grid = new TestGrid();
      grid.Columns.Add("name", "Name");
      foreach (string name in new[] { "a", "b", "c" })
      {
        grid.Rows.Add(name);
      }
      // Clears the default selection so the Selected checks show that the move itself selected the
      // row.
      grid.ClearSelection();
      grid.MoveRow(0, 2);
      Assert.Equal(new object[] { "b", "c", "a" }, new[] { grid.Rows[0].Cells[0].Value, grid.Rows[1].Cells[0].Value, grid.Rows[2].Cells[0].Value });
      Assert.True(grid.Rows[2].Selected);

      // A drop onto the uncommitted new row makes the row the last one.
      grid.MoveRow(0, 3);
      // From b, c, a, moving b to index 3 gives c, a, b: b lands at index 2, before the new row.
      Assert.Equal(new object[] { "c", "a", "b" }, new[] { grid.Rows[0].Cells[0].Value, grid.Rows[1].Cells[0].Value, grid.Rows[2].Cells[0].Value });
      Assert.True(grid.Rows[2].Selected);

      // A press on the empty area after one on a selected row's header leaves nothing to drag.
      Rectangle row = grid.GetRowDisplayRectangle(2, false);
      grid.Press(row.X + 5, row.Y + 5);
      grid.Press(row.X + 50, grid.Height - 5);
      // Reads the private field by name; if it were renamed, GetField would return null and
      // GetValue would throw.
      FieldInfo dragStart = typeof(DragDropDataGridView).GetField("DragDropRectangle", BindingFlags.NonPublic | BindingFlags.Instance);
      Assert.Equal(Rectangle.Empty, dragStart.GetValue(grid));
      grid.Form.Close();
    }

    [Fact]
    public void BoundGridMovesDataRowAndSelectsIt()
    {
      DataTable table = new DataTable();
      table.Columns.Add("name");
      foreach (string name in new[] { "a", "b", "c" })
      {
        table.Rows.Add(name);
      }
      TestGrid grid = new TestGrid();
      grid.DataSource = table;
      grid.ClearSelection();
      grid.MoveRow(2, 0);
      // c moves to the front of the DataTable itself, not only of the grid's view.
      Assert.Equal("c", table.Rows[0]["name"]);
      Assert.Equal("c", grid.Rows[0].Cells[0].Value);
      Assert.Equal("a", grid.Rows[1].Cells[0].Value);
      Assert.True(grid.Rows[0].Selected);
      // Index 3 is the new row, so c becomes the last data row, index 2.
      grid.MoveRow(0, 3);
      Assert.Equal("c", table.Rows[2]["name"]);
      Assert.True(grid.Rows[2].Selected);
      grid.Form.Close();
    }

    private static TestGrid ButtonGrid()
    {
      TestGrid grid = new TestGrid();
      grid.ReadOnly = true;
      ManyButtonColumn column = new ManyButtonColumn();
      column.NumberOfButtons = 3;
      column.ButtonLabels.Add("A");
      column.Width = 90;
      grid.Columns.Add(column);
      grid.Rows.Add();
      grid.Rows.Add();
      return grid;
    }

    [Fact]
    public void ClickReadsHoveredButton()
    {
      TestGrid grid = ButtonGrid();
      ManyButtonCell cell = (ManyButtonCell)grid.Rows[0].Cells[0];
      grid.ClickCell(0, 0);
      // With no hover before the click, no button is read and -1 is expected.
      Assert.Equal(-1, cell.LastButtonClicked);
      grid.MoveAndClick(0, 0, 40);
      // x = 40 in the 90-pixel, three-button column matches the second of three equal 30-pixel
      // slots, counted from zero.
      Assert.Equal(1, cell.LastButtonClicked);
      grid.Form.Close();
    }

    [Fact]
    public void SelectedRowShowsButtons()
    {
      TestGrid grid = ButtonGrid();
      grid.ClearSelection();
      grid.Rows[0].Selected = true;
      Bitmap bitmap = new Bitmap(grid.Width, grid.Height);
      grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grid.Size));
      Assert.True(Colours(bitmap, grid.GetCellDisplayRectangle(0, 0, false)) > 1);
      Assert.Equal(1, Colours(bitmap, grid.GetCellDisplayRectangle(0, 1, false)));
      grid.Form.Close();
    }

    private static int Colours(Bitmap bitmap, Rectangle cell)
    {
      HashSet<Color> colours = new HashSet<Color>();
      // The 2-pixel inset keeps grid lines and borders from adding colours to a plain cell.
      for (int x = cell.Left + 2; x < cell.Right - 2; x++)
      {
        for (int y = cell.Top + 2; y < cell.Bottom - 2; y++)
        {
          colours.Add(bitmap.GetPixel(x, y));
        }
      }
      return colours.Count;
    }
  }
}
