using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;


namespace PuzzleGame.StateManagement
{
    /// <summary>
    /// A screen state that wraps one drawable component. Starting or ending the state turns that
    /// component on or off and puts it in or takes it out of the game's components.
    /// </summary>
    public abstract class GameState
    {
        public GameState(DrawableGameComponent component) {
            comp = component;
            comp.EnabledChanged += new EventHandler<EventArgs>(comp_EnabledChanged);
            // A component that is already registered keeps its current Enabled value. Only a newly
            // added one starts disabled, so it stays hidden until StateBegin.
            if(!PuzzleGame.GameInstance.Components.Contains(comp)) {
                PuzzleGame.GameInstance.Components.Add(comp);
                comp.Enabled = false;
            }
        }

        Microsoft.Xna.Framework.DrawableGameComponent comp;
        public DrawableGameComponent Component {
            get { return comp; }
        }

        /// <summary>
        /// Call first when beginning this state.
        /// </summary>
        public virtual void StateBegin() {
            if(!PuzzleGame.GameInstance.Components.Contains(comp))
                PuzzleGame.GameInstance.Components.Add(comp);
            comp.Enabled = true;
        }

        public virtual void StateEnd() {
            comp.Enabled = false;
            PuzzleGame.GameInstance.Components.Remove(comp);
        }

        private void comp_EnabledChanged(object sender, EventArgs e) {
            comp.Visible = comp.Enabled;
        }

        public abstract GameState GetNextState(string stateName);

        /// <summary>
        /// Call to change state, this method will take care of beginning and ending states.
        /// </summary>
        /// <param name="stateName">key name of state to go to</param>
        public virtual void ChangeState(string stateName) {
            // The current state ends before the next state is looked up and begun. A null result
            // leaves no state active.
            StateEnd();
            GameState newState = GetNextState(stateName);
            if(newState != null)
                newState.StateBegin();
        }
    }
}
