/*
 * Lets a gamepad adjust six float offsets (three position, three rotation) and draws their values
 * as text. HandleInput is meant to run once per frame; it moves the previous poll into
 * lastGamePadState before reading the new state, so DPad Up changes the selection only on a fresh
 * press. The shoulder buttons, by contrast, keep changing the selected value on every call while
 * held. Draw reads the same offsets array and selectedOffset.
 */
using System;
using GameLibrary;
using Microsoft.Xna.Framework.Input;
using BraveTo.SunBurn.Framework.Graphics.Sprites;
using BraveTo.SunBurn.Framework.Primitives;

namespace AvatarHollow_Xbox360Release
{
    public class ItemWorldHelper
    {
        Vector2 offsetPos = new Vector2(10.0f,10.0f);
        Vector2 rotationPos = new Vector2(10.0f,40.0f);
        Vector2 selectedPos = new Vector2(10.0f, 100.0f);

        float[] offsets = new float[6];
        string[] offsetNames = { "Pos X", "Pos Y", "Pos Z", "Rotation X", "Rotation Y","Rotation Z" };

        GamePadState currentGamePadState;
        GamePadState lastGamePadState;

        int selectedOffset = 0;

        GameLibrary.SpriteBatch spriteBatch = new GameLibrary.SpriteBatch();

        public void HandleInput(Item item)
        {
            // Moving the old state aside before polling is what lets the DPad branch detect the
            // press edge instead of repeating while the button is held.
            lastGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);

            // The checks form an else-if chain, so left shoulder wins over right, and holding
            // either shoulder blocks selection changes; 60 calls with the left shoulder held add
            // 0.6.
            if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                offsets[selectedOffset] += .01f;
            }
            else if (currentGamePadState.Buttons.RightShoulder == ButtonState.Pressed)
            {
                if (selectedOffset == 6)
                {
                    if (offsets[selectedOffset] < .2f)
                    {
                        offsets[selectedOffset] -= .001f;
                    }
                    else
                    {
                        offsets[selectedOffset] -= .01f;
                    }
                }
                else
                {
                    offsets[selectedOffset] -= .01f;
                }
            }
            else if (currentGamePadState.DPad.Up == ButtonState.Pressed && lastGamePadState.DPad.Up != ButtonState.Pressed)
            {
                // From index 5 (Rotation Z) one press wraps back to 0 (Pos X), keeping the index
                // valid for both offsets and offsetNames.
                selectedOffset++;

                if (selectedOffset == offsets.Length)
                {
                    selectedOffset = 0;
                }
            }
        }

        public void Draw()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred);
            spriteBatch.DrawText(Fonts.Orion24, "Object Position X" + offsets[0] + " Y: " + offsets[1] + " Z: " + offsets[2], offsetPos, Color.White);
            spriteBatch.DrawText(Fonts.Orion24, "Rotation X: " + offsets[3] + " Y: " + offsets[4] + " Z: " + offsets[5], rotationPos, Color.White);
            // offsetNames is indexed in parallel with offsets, so both arrays must keep the same
            // order and length.
            spriteBatch.DrawText(Fonts.Orion24, "Selected: " + offsetNames[selectedOffset], selectedPos, Color.White);
            spriteBatch.End();
        }
    }
}
