/// <summary>
/// Plain record of one observation's code, form type, functional category and description.
/// </summary>
public class Observation
{
    public string Code { get; set; }
    public string FormType { get; set; }
    public string FunctionalCategory { get; set; }
    public string Description { get; set; }
}
