/*
 * Gives a routine a console window titled with its focus's id name, adding nothing beyond the base
 * window.
 */
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer.Types;


namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui
{
  public class BehaviourDefaultUi : BaseRoutineUi<AiBaseAbstract>
  {
    public BehaviourDefaultUi( AiBaseAbstract focus ) : base( focus )
    {
    }

    protected override ConsoleWindow BuildInterface( string suggestedName = "" )
    {
      // The suggested name is ignored; the focus's id name always becomes the title.
      ConsoleWindow window = base.BuildInterface( _focus.OurId.Name );
      return window;
    }
  }
}
