/*
 * A grid column whose cells draw a row of push buttons side by side and record which one was
 * clicked. The column holds the settings its cells read through OwningColumn: button count, labels
 * and images. Mouse moves set the hot button, and mouse down and up toggle its pressed look and
 * repaint the cell. A click copies the hot button index into LastButtonClicked.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Collections.Generic;


namespace Dalrifen
{
   public class ManyButtonColumn : DataGridViewColumn
   {
      private int numberOfButtons;
      private List<string> _buttonLabels = new List<string> ();
      private ImageList _buttonImages;

      public ManyButtonColumn() : base( new ManyButtonCell())
      {
      }

      /// <summary>
      /// The clone gets the button count and the very same label list and ImageList objects, so a
      /// change made through either column shows in both.
      /// </summary>
      public override object Clone()
      {
         ManyButtonColumn c = base.Clone() as ManyButtonColumn;
         c.NumberOfButtons = this.numberOfButtons;
         c.ButtonImages = this.ButtonImages;
         c.ButtonLabels = this.ButtonLabels;
         return c;
      }

      public int NumberOfButtons
      {
         get { return numberOfButtons; }
         set { numberOfButtons = value; }
      }

      public List<string> ButtonLabels  
      {
         get { return _buttonLabels; }
         set { _buttonLabels = value; }
      }

      public ImageList ButtonImages
      {
         get { return _buttonImages; }
         set { _buttonImages = value; }
      }

   }


   public class ManyButtonCell : DataGridViewCell
   {
      /// <summary>
      /// Index of the button last moved over, reset to -1 when the mouse leaves the cell.
      /// </summary>
      private int HotButton = -1;

      private bool MouseIsDown;

      /// <summary>
      /// Copied from HotButton on each click, so it is -1 for a click made before any move over a
      /// button or after the mouse left the cell.
      /// </summary>
      public int LastButtonClicked = -1; 

      public override Type FormattedValueType
      {
         get { return typeof(string); }
      }

      protected override void Paint( Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts )
      {
         // Fill background and paint borders  
         if (( paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
         {
            SolidBrush brush;
            if (this.RowIndex > -1 && this.DataGridView.Rows[ this.RowIndex].Selected)
            {
               brush = new SolidBrush(cellStyle.SelectionBackColor);
            }
            else
            {
               brush = new SolidBrush(cellStyle.BackColor);
            }
            graphics.FillRectangle(brush, cellBounds);
            brush.Dispose();
         }

         if (( paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
         {
            this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
         }
         
         // Draw the buttons
         if (this.Selected || ( this.RowIndex > -1 && this.DataGridView.Rows[ this.RowIndex].Selected))
         {
            int nButtons = this.NumberOfButtons;
            // Each button gets an equal whole-pixel share. A 100-pixel cell with 3 buttons gives
            // 33-pixel buttons at X offsets 0, 33 and 66, leaving one pixel unused on the right.
            int btnWidth = cellBounds.Width / nButtons;
            for (int i = 0 ; i < nButtons ; i++)
            {
               Rectangle btnBounds = new Rectangle ( cellBounds.Location, cellBounds.Size);
               btnBounds.X += btnWidth*i;
               btnBounds.Width = btnWidth;
               btnBounds.Height -= 1;

               PushButtonState state = PushButtonState.Normal;
               // Only the hot button can look pressed, and only while the mouse button is held in
               // this cell; all others draw as Normal.
               if (i == this.HotButton)
               {
                  if ( this.MouseIsDown )
                  {
                     state = PushButtonState.Pressed;
                  }
               }

               var col = this.OwningColumn as ManyButtonColumn;
               // An image at the same index wins over a label, and a label wins over a plain
               // unlabeled button.
               if ( col.ButtonImages != null && col.ButtonImages.Images.Count > i )
                  {
                     var image = col.ButtonImages.Images[i];
                     GraphicsUnit u = graphics.PageUnit;
                     var box = image.GetBounds(ref u);
                     var imageBounds = new Rectangle(0,0, (int)box.Width, (int)box.Height);
                     imageBounds.Location = btnBounds.Location;

                     // Centres the image inside its button, shifted one pixel right and down: a
                     // 16-pixel image in a 33-pixel button starts 9 pixels in.
                     imageBounds.X += (btnBounds.Width - imageBounds.Width)/2 + 1;
                     imageBounds.Y += (btnBounds.Height - imageBounds.Height)/2 + 1;

                     ButtonRenderer.DrawButton(graphics, btnBounds, image, imageBounds, false, state);
                  }
               else if ( col.ButtonLabels.Count > i )
               {
                  var caption = col.ButtonLabels[i];
                  ButtonRenderer.DrawButton(graphics, btnBounds, caption, Control.DefaultFont, false, state);
               
               }
               else
               {
                  ButtonRenderer.DrawButton(graphics, btnBounds, state);
               }
            }
         }
      }

      protected override void OnMouseLeave(int rowIndex)
      {
         base.OnMouseLeave (rowIndex);
         this.HotButton = -1;
      }

      protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
      {
         base.OnMouseMove (e);
         int btnIndex = this.IndexForButtonAtLocation( e.Location);

         // Moving over the leftover pixels gives -1 and keeps the previous hot button.
         if (btnIndex >= 0 && btnIndex != this.HotButton )
         {
            this.HotButton = btnIndex;
         }
      }

      private int NumberOfButtons
      {
         get
         {
            ManyButtonColumn col = this.OwningColumn as ManyButtonColumn;
            return col.NumberOfButtons;
         }
      }

      private Rectangle BoundsForButtonAtIndex(int index)
      {
         Rectangle result = new Rectangle();
         int rowWidth = this.ContentBounds.Width;
         result.Width = rowWidth / this.NumberOfButtons;
         return result;
      }

      private int IndexForButtonAtLocation(Point location)
      {
         if (this.RowIndex == -1)
         {
            return -1;
         }
         // Width is split the same way as in Paint, so the hit index matches the button drawn. A
         // location in the leftover pixels past the last whole button is on no button and gives -1.
         int btnWidth = this.GetSize(this.RowIndex).Width / this.NumberOfButtons;
         int index = location.X / btnWidth;
         return index < this.NumberOfButtons ? index : -1;
      }

      protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
      {
         base.OnMouseDown (e);
         // Repainting here and on mouse up switches the hot button between its Pressed and Normal
         // look.
         this.MouseIsDown = true;
         this.DataGridView.InvalidateCell(this);
      }

      protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
      {
         base.OnMouseUp (e);
         this.MouseIsDown = false;
         this.DataGridView.InvalidateCell(this);
      }

      protected override void OnClick(DataGridViewCellEventArgs e)
      {
         // Set before base.OnClick so LastButtonClicked already holds this click while the base
         // click handling runs.
         this.LastButtonClicked = this.HotButton;
         base.OnClick (e);
      }
   }
}
