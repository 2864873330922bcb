using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks
{
/// <summary>
/// Runs the child whose index matches the game difficulty.
/// </summary>
[TaskDescription("The selector task is similar to an \"or\" operation. It will return success as soon as one of its child tasks return" +
                 " success. If a child task returns failure then it will sequentially run the next task. If no child task returns" +
                 " success then it will return failure.")]
[TaskIcon("{SkinColor}SelectorIcon.png")]
[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=26")]
public class DifficultySelector : Composite
{
	[Tooltip("set how fast the enemy reacts. 1 easy, 2 medium , 3 hard")]
	public SharedInt gameDifficulty;
	
	
	// The index of the current child that is being executed.
	private int currentChildIndex;
	private TaskStatus executionStatus = TaskStatus.Inactive;
	
	/// <summary>
	/// Returns the index of the child that should be run.
	/// </summary>
	/// <returns>The child that should be run.</returns>
	public override int CurrentChildIndex()
	{

			
		// gameDifficulty is used directly as a child index. 0 selects the first child, so with
		// three children it must be 0 to 2.
		return gameDifficulty.Value;
		
	}
	

	
	/// <summary>
	/// Can the composite task run?
	/// </summary>
	/// <returns>Always true.</returns>
	public override bool CanExecute()
	{

		// Always true, whatever the last child returned.
		return true;
	}
	
	/// <summary>
	/// Called when a child has executed.
	/// </summary>
	/// <param name="childStatus">The return value of the child.</param>
	public override void OnChildExecuted(TaskStatus childStatus)
	{

		// Re-reads the difficulty after every child run, so a change applies from the next run.
		currentChildIndex=gameDifficulty.Value;
			executionStatus = childStatus;
		
	}
	
	/// <summary>
	/// Can the parent composite run its conditional abort?
	/// </summary>
	/// <param name="childIndex">The index of the child.</param>
	public override void OnConditionalAbort(int childIndex)
	{
		currentChildIndex = gameDifficulty.Value;
		executionStatus = TaskStatus.Inactive;
	}
	
	/// <summary>
	/// The task has ended. Reset the variables.
	/// </summary>
	public override void OnEnd()
	{
		executionStatus = TaskStatus.Inactive;
		// CurrentChildIndex reads gameDifficulty, not this field, so resetting it to 0 does not
		// change which child runs.
		currentChildIndex = 0;
	}
}
}
