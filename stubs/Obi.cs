// Stand-in for the Obi namespace: SPCRJointDynamicsPoint.cs imports it and uses nothing from it,
// and a namespace needs a type to be imported.
namespace Obi
{
	internal class Unused
	{
	}
}
