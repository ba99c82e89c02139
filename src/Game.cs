using OpenTK;
using OpenTK.Input;
using System.Collections.Generic;
using System.Linq;

namespace _3dPlay
{
    /// <summary>
    /// The level, the player's camera and everything that moves in it.
    /// </summary>
    class Game
    {
        GWindow gWindow;

        public TileMap TileMap { get; private set; }
        public WalkCamera Camera { get; private set; }
        public List<Entity> entities;
        public Audio audio;

        /// <summary>
        /// Arrow pads on the floor in front of the screen, in the order of the keys they hold on
        /// the nested camera: forward, turn right, back, turn left.
        /// </summary>
        static Vector3[] arrows = { new Vector3(3.5f, 0, 4), new Vector3(5.5f, 0, 6), new Vector3(3.5f, 0, 8), new Vector3(1.5f, 0, 6) };

        public Game(GWindow gWindow)
        {
            this.gWindow = gWindow;
            audio = new Audio();
            TileMap = new TileMap();
            Camera = new WalkCamera(gWindow, this);

            // The camera is an entity too: its Render draws the screen that shows its nested view.
            entities = new List<Entity>();
            entities.Add(Camera);
            entities.Add(new Skull(this, new Vector3(8, 1, 8)));
            entities.Add(new Skull(this, new Vector3(12, 1.5f, 12)));
            entities.Add(new Ghost(this, new Vector3(4, 1.5f, 12)));
            entities.Add(new Ghost(this, new Vector3(10, 2, 5)));
        }

        /// <summary>
        /// The arrow keys steer the player, and the pads under it steer its nested camera.
        /// Updates run over a copy, since a camera may add rockets while the list is walked.
        /// </summary>
        public void Update()
        {
            Camera.keys[0] = gWindow.Keyboard[Key.Up];
            Camera.keys[1] = gWindow.Keyboard[Key.Right];
            Camera.keys[2] = gWindow.Keyboard[Key.Down];
            Camera.keys[3] = gWindow.Keyboard[Key.Left];
            for (int i = 0; i < arrows.Length; i++)
                Camera.CheckArrow(arrows[i], i);

            foreach (var entity in entities.ToList())
                entity.Update();
            entities.RemoveAll(entity => !entity.Alive);
        }

        public void Render()
        {
            Camera.Apply();
            TileMap.Render();
            foreach (var entity in entities.OrderByDescending(entity => entity.SqrDistanceFromCamera))
                entity.Render();
        }

        public void RenderSub()
        {
            Camera.RenderSub();
        }
    }
}
