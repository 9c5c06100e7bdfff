/*
 * Base for actions wrapped as objects and run later through Execute.
 */
using Assets.Scripts.Game;


public abstract class Command
{
       public abstract void Execute();
}
