/*
 * Holds a named rectangular grid area as a starting row and column plus how many rows and columns
 * it covers, with every value settable after construction.
 */
namespace DALMELIO.Core.Controls.GridExtra
{
    public class AreaDefinition
    {
        public string Name { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }

        public AreaDefinition(string name, int row, int column, int rowSpan, int columnSpan)
        {
            Name = name;
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
        }
    }
}
