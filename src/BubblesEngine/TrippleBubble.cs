/*
 * Makes one bubble fill three grid cells. The master sits in its own cell and, in Start, creates
 * two slave bubbles on new GameObjects in its bottom-left and bottom-right neighbour cells. While
 * attached, each slave forwards moving, destroying, collecting and reaction calls to the master.
 * The master pushes its static flag, grid cells and collision registration back to the slaves. The
 * active flag is combined, so the master counts as active if it or either attached slave is;
 * slaves exist only after Start, so members that touch them first check wasStarted.
 */
namespace BubblesEngine
{
    using UnityEngine;

    public class TrippleBubble : Bubble
    {
        /// <summary>
        /// Second part (slave gameObjects).
        /// </summary>
        protected TrippleBubbleSlave slaveBubbleLowerLeft;
        protected TrippleBubbleSlave slaveBubbleLowerRight;

        /// <summary>
        /// Second part (slave gameObjects).
        /// </summary>
        protected GameObject slaveBubbleGOLowerLeft;
        protected GameObject slaveBubbleGOLowerRight;

        /// <summary>
        /// wasStarted is set at the end of Start, once the slaves exist; before then no member
        /// touches them.
        /// </summary>
        private bool wasStarted = false;
        private bool thisBubbleIsActive = false;

        // Rows and columns can change but values here are to activate
        private int orgLine = -1;
        private int orgColumn = -1;
        /// <summary>
        /// Attached by default; the value is pushed to the slaves at the end of Start.
        /// </summary>
        private bool slavesAttached = true;

        /// <summary>
        /// Setting this before Start only stores the flag; after Start it also sets IsSlaveAttached
        /// on both slaves.
        /// </summary>
        protected bool AreSlavesAttached
        {
            get
            {
                return slavesAttached;
            }
            set
            {
                slavesAttached = value;

                if (wasStarted)
                {
                    slaveBubbleLowerLeft.IsSlaveAttached = value;
                    slaveBubbleLowerRight.IsSlaveAttached = value;
                }
            }
        }

        public bool IsThisBubbleActive
        {
            get
            {
                return thisBubbleIsActive;
            }
        }

        /// <summary>
        /// The setter stores the master's own flag and recomputes the combined value, which the
        /// getter returns from the base.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                thisBubbleIsActive = value;
                UpdateBubbleActiveFlag();
            }
        }

        public override bool IsStatic
        {
            get
            {
                return isStatic;
            }
            set
            {
                // Acts only on a change. Slaves are updated through SlaveIsStatic, since their
                // IsStatic override would only forward back to the master.
                if (isStatic != value)
                {
                    base.IsStatic = value;

                    // Propagate static status to slaves
                    if (wasStarted && slavesAttached)
                    {
                        slaveBubbleLowerLeft.SlaveIsStatic = value;
                        slaveBubbleLowerRight.SlaveIsStatic = value;
                    }
                }
            }
        }

        /// <summary>
        /// After the master snaps to the grid, slave cells are recomputed from its line and column,
        /// the slaves are registered again with the collision manager, and their neighbours are
        /// refreshed.
        /// </summary>
        public override void SetPositionToGrid()
        {
            base.SetPositionToGrid();

            if (wasStarted && slavesAttached)
            {
                // Reposition slaves to grid
                UpdateSlavesCoords();
                collisionManager.UpdateBubble(slaveBubbleLowerLeft);
                collisionManager.UpdateBubble(slaveBubbleLowerRight);

                slaveBubbleLowerLeft.SlaveUpdateNeighbours();
                slaveBubbleLowerRight.SlaveUpdateNeighbours();
            }
        }

        /// <summary>
        /// UpdateBubble is called with the static position, so a slave is registered again only
        /// when its cell differs from its in-level cell.
        /// </summary>
        public override void SetPosition(Vector2 position)
        {
            base.SetPosition(position);

            if (wasStarted && slavesAttached)
            {
                if (slaveBubbleLowerLeft)
                {
                    collisionManager.UpdateBubble(slaveBubbleLowerLeft);
                }

                if (slaveBubbleLowerRight)
                {
                    collisionManager.UpdateBubble(slaveBubbleLowerRight);
                }
            }
        }

        public override void DestroyBubble()
        {
            base.DestroyBubble();
        }

        /// <summary>
        /// The single-argument form goes to the two-argument overload with the master itself as
        /// source; slaves call that overload with themselves.
        /// </summary>
        public override void OnNeighbourDestroy(int neighbourIndex)
        {
            OnNeighbourDestroy(this, neighbourIndex);
        }

        /// <summary>
        /// Empty here; derived classes can override it to react to each part.
        /// </summary>
        public virtual void OnNeighbourDestroy(Bubble destroyedBubbleNeighbour, int neighbourIndex)
        {
        }

        public void UpdateBubbleActiveFlag()
        {
            // Combined active flag. Example: with the master inactive and the lower-left slave set
            // active, the result is true; once the slaves are detached only the master's own flag
            // counts.
            base.IsActive = thisBubbleIsActive || (wasStarted && (slavesAttached && (slaveBubbleLowerLeft.IsThisBubbleActive || slaveBubbleLowerRight.IsThisBubbleActive)));
        }

        private void Start()
        {
            // Calculate slave positions
            Vector2 pos;
            // Slave offsets are the world-position difference between each neighbour cell and the
            // master's cell; SetPosition on a slave subtracts its offset to get the master's
            // position.
            GetWorldPosition(line, column, out pos);

            Vector2 slavePosLowerLeft;
            Vector2 slavePosLowerRight;

            int lowerLeftLine;
            int lowerRightLine;
            int lowerLeftColumn;
            int lowerRightColumn;

            GetNeighbourGridPosition(line, column, NEIGHBOUR_INDEX_BOTTOM_LEFT, out lowerLeftLine, out lowerLeftColumn);
            GetNeighbourGridPosition(line, column, NEIGHBOUR_INDEX_BOTTOM_RIGHT, out lowerRightLine, out lowerRightColumn);

            GetWorldPosition(lowerLeftLine, lowerLeftColumn, out slavePosLowerLeft);
            GetWorldPosition(lowerRightLine, lowerRightColumn, out slavePosLowerRight);

            Vector2 offsetLowerLeft = slavePosLowerLeft - pos;
            Vector2 offsetLowerRight = slavePosLowerRight - pos;

            // Each slave copies the settings it needs to match and collide like the master, and
            // gets the master link used for forwarding.
            slaveBubbleGOLowerLeft = new GameObject();
            transform.ChangeParentWithoutChangingLocalTransformations(slaveBubbleGOLowerLeft.transform);
            slaveBubbleLowerLeft = slaveBubbleGOLowerLeft.AddComponent<TrippleBubbleSlave>();
            slaveBubbleLowerLeft.collisionManager = this.collisionManager;
            slaveBubbleLowerLeft.canBeInfected = this.canBeInfected;
            slaveBubbleLowerLeft.canMatchByTypeWithOtherBubbles = this.canMatchByTypeWithOtherBubbles;
            slaveBubbleLowerLeft.type = this.type;
            slaveBubbleLowerLeft.line = lowerLeftLine;
            slaveBubbleLowerLeft.column = lowerLeftColumn;
            slaveBubbleLowerLeft.offset = offsetLowerLeft;
            slaveBubbleLowerLeft.radius = this.radius;
            slaveBubbleLowerLeft.master = this;

            slaveBubbleGOLowerRight = new GameObject();
            transform.ChangeParentWithoutChangingLocalTransformations(slaveBubbleGOLowerRight.transform);
            slaveBubbleLowerRight = slaveBubbleGOLowerRight.AddComponent<TrippleBubbleSlave>();
            slaveBubbleLowerRight.collisionManager = this.collisionManager;
            slaveBubbleLowerRight.canBeInfected = this.canBeInfected;
            slaveBubbleLowerRight.canMatchByTypeWithOtherBubbles = this.canMatchByTypeWithOtherBubbles;
            slaveBubbleLowerRight.type = this.type;
            slaveBubbleLowerRight.line = lowerRightLine;
            slaveBubbleLowerRight.column = lowerRightColumn;
            slaveBubbleLowerRight.offset = offsetLowerRight;
            slaveBubbleLowerRight.radius = this.radius;
            slaveBubbleLowerRight.master = this;

            // SlaveIsStatic sets the slaves' static flag directly, without the forwarding
            // override.
            slaveBubbleLowerLeft.SlaveIsStatic = isStatic;
            slaveBubbleLowerRight.SlaveIsStatic = isStatic;

            orgLine = line;
            orgColumn = column;

            // wasStarted must be set before AreSlavesAttached is assigned again, or the setter
            // would not reach the slaves.
            wasStarted = true;
            AreSlavesAttached = slavesAttached;
        }

        /// <summary>
        /// Checks the grid cell each frame so slave cells follow any line or column change made
        /// without SetPositionToGrid; collision registration is not updated here.
        /// </summary>
        private void Update()
        {
            if (orgLine != line
                || orgColumn != column)
            {
                orgLine = line;
                orgColumn = column;

                UpdateSlavesCoords();
            }
        }

        /// <summary>
        /// Detaches the slaves first, so from then on they act as plain bubbles instead of
        /// forwarding to the master. If Start never ran, the setter only stores the flag.
        /// </summary>
        private void OnDestroy()
        {
            AreSlavesAttached = false;

            if (slavesAttached)
            {
                if (slaveBubbleLowerLeft)
                {
                    GameObject.Destroy(slaveBubbleLowerLeft);
                    slaveBubbleLowerLeft = null;
                }

                if (slaveBubbleLowerRight)
                {
                    GameObject.Destroy(slaveBubbleLowerRight);
                    slaveBubbleLowerRight = null;
                }
            }
        }

        /// <summary>
        /// Detaches the slaves as OnDestroy does, then removes only this component.
        /// </summary>
        private void DestroyThisComponent()
        {
            AreSlavesAttached = false;

            if (slavesAttached)
            {
                if (slaveBubbleLowerLeft)
                {
                    GameObject.Destroy(slaveBubbleLowerLeft);
                    slaveBubbleLowerLeft = null;
                }

                if (slaveBubbleLowerRight)
                {
                    GameObject.Destroy(slaveBubbleLowerRight);
                    slaveBubbleLowerRight = null;
                }
            }

            GameObject.Destroy(this);
        }

        /// <summary>
        /// Recomputes only the slaves' line and column; the offsets set in Start stay as they are.
        /// </summary>
        private void UpdateSlavesCoords()
        {
            int lowerLeftLine;
            int lowerRightLine;
            int lowerLeftColumn;
            int lowerRightColumn;

            GetNeighbourGridPosition(line, column, NEIGHBOUR_INDEX_BOTTOM_LEFT, out lowerLeftLine, out lowerLeftColumn);
            GetNeighbourGridPosition(line, column, NEIGHBOUR_INDEX_BOTTOM_RIGHT, out lowerRightLine, out lowerRightColumn);

            // Update slaves
            slaveBubbleLowerLeft.line = lowerLeftLine;
            slaveBubbleLowerLeft.column = lowerLeftColumn;

            slaveBubbleLowerRight.line = lowerRightLine;
            slaveBubbleLowerRight.column = lowerRightColumn;
        }
    }

    /// <summary>
    /// Grid part owned by a TrippleBubble. slaveAttached starts false, so until the master's Start
    /// attaches it the slave behaves as a plain Bubble. Each override below forwards to master
    /// while attached and uses the base behaviour otherwise.
    /// </summary>
    public class TrippleBubbleSlave : Bubble
    {
        public TrippleBubble master;

        private bool thisBubbleIsActive;
        private bool slaveAttached;

        public bool IsSlaveAttached
        {
            get
            {
                return slaveAttached;
            }
            set
            {
                slaveAttached = value;
            }
        }

        public bool IsThisBubbleActive
        {
            get
            {
                return thisBubbleIsActive;
            }
        }

        /// <summary>
        /// Sets the base static flag directly, bypassing the forwarding IsStatic override; the
        /// master uses it to push its state.
        /// </summary>
        public bool SlaveIsStatic
        {
            set
            {
                base.IsStatic = value;
            }

            get
            {
                return base.IsStatic;
            }
        }

        /// <summary>
        /// Exposes UpdateNeighbours so the master can refresh this slave after moving it.
        /// </summary>
        public void SlaveUpdateNeighbours()
        {
            UpdateNeighbours();
        }

        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            // Stores this part's own flag. While attached it only feeds the master's combined flag
            // and this slave's base flag is left as it is; when detached it sets the base flag.
            set
            {
                thisBubbleIsActive = value;

                if (slaveAttached)
                {
                    master.UpdateBubbleActiveFlag();
                }
                else
                {
                    base.IsActive = value;
                }
            }
        }

        public override bool IsStatic
        {
            get
            {
                return isStatic;
            }
            // When detached, this writes the isStatic field rather than the base setter.
            set
            {
                if (slaveAttached)
                {
                    master.IsStatic = value;
                }
                else
                {
                    isStatic = value;
                }
            }
        }

        public override void SetPositionToGrid()
        {
            if (slaveAttached)
            {
                master.SetPositionToGrid();
            }
            else
            {
                base.SetPositionToGrid();
            }
        }

        /// <summary>
        /// Converts this slave's target into the master's position by subtracting the offset.
        /// Example: offset (-0.5, -0.87) and target (2, -3) move the master to (2.5, -2.13).
        /// </summary>
        public override void SetPosition(Vector2 position)
        {
            if (slaveAttached)
            {
                master.SetPosition(position - offset);
            }
            else
            {
                base.SetPosition(position);
            }
        }

        public override void DropSelf()
        {
            if (slaveAttached)
            {
                master.DropSelf();
            }
            else
            {
                base.DropSelf();
            }
        }

        public override void StartDestroyByType()
        {
            if (slaveAttached)
            {
                master.StartDestroyByType();
            }
            else
            {
                base.StartDestroyByType();
            }
        }

        public override void DestroyByType(Vector2 startPosition)
        {
            if (slaveAttached)
            {
                master.DestroyByType(startPosition);
            }
            else
            {
                base.DestroyByType(startPosition);
            }
        }

        public override void DestroyWithSpecial()
        {
            if (slaveAttached)
            {
                master.DestroyWithSpecial();
            }
            else
            {
                base.DestroyWithSpecial();
            }
        }

        public override void Collect()
        {
            if (slaveAttached)
            {
                master.Collect();
            }
            else
            {
                base.Collect();
            }
        }

        /// <summary>
        /// Returns the master's answer while attached, so a hit on any part reacts as one bubble.
        /// </summary>
        public override bool ReactWithHit(Bubble hittedBubble)
        {
            if (slaveAttached)
            {
                return master.ReactWithHit(hittedBubble);
            }
            else
            {
                return base.ReactWithHit(hittedBubble);
            }
        }

        public override bool ReactWithNeighbours()
        {
            if (slaveAttached)
            {
                return master.ReactWithNeighbours();
            }
            else
            {
                return base.ReactWithNeighbours();
            }
        }

        /// <summary>
        /// Passes itself as the source so the master's overload knows which part's neighbour was
        /// destroyed.
        /// </summary>
        public override void OnNeighbourDestroy(int neighbourIndex)
        {
            if (slaveAttached)
            {
                master.OnNeighbourDestroy(this, neighbourIndex);
            }
            else
            {
                base.OnNeighbourDestroy(neighbourIndex);
            }
        }

        public override void UpdateAfterShoot()
        {
            if (slaveAttached)
            {
                master.UpdateAfterShoot();
            }
            else
            {
                base.UpdateAfterShoot();
            }
        }

        /// <summary>
        /// While attached, destroying any part destroys the master.
        /// </summary>
        public override void DestroyBubble()
        {
            if (slaveAttached)
            {
                master.DestroyBubble();
            }
            else
            {
                base.DestroyBubble();
            }
        }
    }
}
