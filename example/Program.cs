/*
 * Builds a window with a drag-reorderable grid of four names, a button column and a label below.
 * The title, the button count and the last clicked button come from example.ini beside the
 * executable, with defaults when a key is missing; each click on a button cell updates the label
 * and stores that button in the file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalrifen.JobReady;

namespace Dalrifen.Example
{
  /// <summary>
  /// Shows a grid whose rows are reordered by dragging, with a column of buttons, set up from
  /// example.ini; the last button clicked is shown and written back to it.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Windows Forms and OLE drag-and-drop need a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main()
    {
      // Resolved from the executable's folder, so the file is found whatever the working
      // directory.
      string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.ini");
      Form form = new Form();
      form.Text = IniKeys.GetKeyString(ini, "Window", "Title", "Example");
      form.Width = 400;

      DragDropDataGridView grid = new DragDropDataGridView();
      grid.Dock = DockStyle.Fill;
      grid.AllowDrop = true;
      grid.ReadOnly = true;
      grid.AllowUserToAddRows = false;
      grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      grid.Columns.Add("name", "Name");

      ManyButtonColumn buttons = new ManyButtonColumn();
      buttons.HeaderText = "Buttons";
      buttons.Width = 240;
      buttons.NumberOfButtons = IniKeys.GetKeyInt(ini, "Window", "Buttons", 3);
      buttons.ButtonImages = new ImageList();
      buttons.ButtonImages.Images.Add(SystemIcons.Information.ToBitmap());
      buttons.ButtonLabels.AddRange(new[] { "Info", "Edit", "Delete" });
      grid.Columns.Add(buttons);
      foreach (string name in new[] { "Apples", "Bread", "Cheese", "Dates" })
      {
        grid.Rows.Add(name);
      }

      Label label = new Label();
      label.Dock = DockStyle.Bottom;
      label.Text = "Last button: " + IniKeys.GetKeyString(ini, "Window", "LastButton", "none");
      grid.CellClick += delegate(object sender, DataGridViewCellEventArgs e)
      {
        // A header click has RowIndex -1 and would throw if used to index Rows; cells of the Name
        // column fail the cast and give null.
        ManyButtonCell cell = e.RowIndex < 0 ? null : grid.Rows[e.RowIndex].Cells[e.ColumnIndex] as ManyButtonCell;
        if (cell != null)
        {
          label.Text = "Last button: " + cell.LastButtonClicked;
          IniKeys.WriteKey(ini, "Window", "LastButton", cell.LastButtonClicked.ToString());
        }
      };

      form.Controls.Add(grid);
      form.Controls.Add(label);
      Application.Run(form);
    }
  }
}
