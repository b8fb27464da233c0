// Stand-in for the X12 parser library's WinForms controls (HIPAAsuite.AuroraWinFormsControlsLibrary.FileSummaryControl namespace): a tree of parsed interchanges.
using AuroraParser;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HIPAAsuite.AuroraWinFormsControlsLibrary.FileSummaryControl
{
    /// <summary>
    /// Shows interchanges (ISA13, sender, receiver), their functional groups (GS06, type, version) and transaction sets
    /// (ST01/ST02, segment count) as a tree.
    /// </summary>
    public class FileSummary : UserControl
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill };
        private List<Interchange> _interchanges;

        public FileSummary()
        {
            Controls.Add(_tree);
        }

        public List<Interchange> interchanges
        {
            get => _interchanges;
            set
            {
                _interchanges = value;
                _tree.BeginUpdate();
                _tree.Nodes.Clear();
                foreach (Interchange interchange in value ?? new List<Interchange>())
                {
                    ISA isa = interchange.ISA;
                    TreeNode interchangeNode = _tree.Nodes.Add($"Interchange {isa.InterchangeControlNumber}: from {isa.SenderID.Trim()} to {isa.ReceiverID.Trim()}");
                    foreach (FunctionalGroup group in interchange.FunctionalGroups)
                    {
                        TreeNode groupNode = interchangeNode.Nodes.Add($"Group {group.GS.GroupControlNumber}: {group.TransactionType} {group.X12VersionString}");
                        foreach (TransactionSet set in group.TransactionSets)
                            groupNode.Nodes.Add($"Transaction set {set.ID} {set.ControlNumber}: {set.Segments.Count} segments");
                    }
                }
                _tree.ExpandAll();
                _tree.EndUpdate();
            }
        }
    }
}
