using Xunit;
public class Smoke { [Fact] public void Runs() { Assert.Equal(3, Analysis.mt4.Program.TestExport(1, 2)); } }
