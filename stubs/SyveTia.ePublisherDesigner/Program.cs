// Stand-in for ePublisher Designer, the product's main program, which is not part of this
// project. It only writes the arguments it was started with, as one line, to register.log in
// its working directory, so that a commit run can be seen.
namespace SyveTia.ePublisherDesigner
{
	public class Program
	{
		private static void Main(System.String[] args)
		{
			System.IO.File.WriteAllText(System.IO.Path.Combine(System.Environment.CurrentDirectory, "register.log"), System.String.Join(" ", args) + System.Environment.NewLine);
		}
	}
}
