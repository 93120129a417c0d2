using System.Collections.ObjectModel;
using QuataTix.Models.POCO;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// A parameter group with its subgroups, for the parameter tree.
    /// </summary>
    public class ParameterGroupsTree
    {
        public ParameterGroup Node { get; set; }
        public ObservableCollection<ParameterGroupsTree> Children { get; } = new ObservableCollection<ParameterGroupsTree>();

        public void AddChild(ParameterGroupsTree child) => Children.Add(child);
    }
}
