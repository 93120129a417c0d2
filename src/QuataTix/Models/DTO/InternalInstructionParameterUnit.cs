namespace QuataTix.Models.DTO
{
    /// <summary>
    /// A unit an internal instruction parameter (IIP1..IIP4) can be given in: the code the drive
    /// takes in IIPnU and its display text.
    /// </summary>
    public class InternalInstructionParameterUnit
    {
        public int Value { get; set; }
        public string Name { get; set; }

        public override string ToString() => Name;
    }
}
