namespace WelbeVel.SocialPlatforms
{
    using UnityEngine;

    [System.Serializable]
    public class Achievement
    {
        public string Name;
        public string Collection = "none";
        public AchievementProgressType ProgressType;
        public RuleCondition Condition;
        public bool ConstraintValues = false;
        public int Goal;

        [SerializeField]
        private int current;

        public int Current
        {
            get
            {
                return this.current;
            }
            set
            {
                // Only Single achievements are limited; Step values are always taken as given.
                if (this.ConstraintValues)
                {
                    this.current = ValidateInput(value);
                }
                else 
                {
                    this.current = value;
                }
            }
        }

        public bool AllowReset = false;
        public bool Completed = false;

        /// <summary>
        /// Validate the specified input.
        /// Is used for constraint-ed values.
        /// </summary>
        /// <param name="value">Input.</param>
        private int ValidateInput(int value)
        {
            if (this.ProgressType == AchievementProgressType.Single)
            {
                switch (this.Condition)
                {
                    // Equal accepts any value, since reaching the goal exactly is checked later in
                    // ValidateSingle.
                    case RuleCondition.Equal:
                        return value;
                    case RuleCondition.GreaterOrEqual:
                        // Check if it is greater, otherwise return the old value.
                        return value > this.current ? value : this.current;
                    case RuleCondition.SmallerOrEqual:
                        // Check if it is smaller, otherwise return the old value.
                        return value < this.current ? value : this.current;
                    default:
                        // Any other condition keeps the stored value.
                        return this.current;
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the progress ratio.
        /// </summary>
        /// <value>The progress.</value>
        public float ProgressRatio
        {
            get
            { 
                // A Goal of 0 gives infinity or NaN instead of throwing.
                return (float)this.Current / (float)this.Goal;
            }
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public int Progress
        {
            get
            {
                // Truncates toward zero and can go over 100. Example: 3 of 4 gives 75, 5 of 4
                // gives 125.
                return (int)(this.ProgressRatio * 100);
            }
        }

        /// <summary>
        /// Validates the achievement that it is achieved or not.
        /// </summary>
        /// <returns><c>true</c>, if validate was successfull, <c>false</c> otherwise.</returns>
        public bool Validate()
        {
            switch (this.ProgressType)
            {
                case AchievementProgressType.Single:
                    this.Completed = this.ValidateSingle();
                    return this.Completed;

                case AchievementProgressType.Step:
                    // Step achievements complete once Current reaches Goal; going over Goal still
                    // counts.
                    if (this.ProgressRatio >= 1)
                    {
                        this.Completed = true;
                        return this.Completed;
                    }
                    this.Completed = false;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Resets the achievement (if allowed).
        /// </summary>
        public void Reset()
        {
            if (this.AllowReset)
            {
                // The backing field is set directly so the reset skips the constraint check.
                this.current = 0;
                this.Completed = false;
            }
            else
            {
                Debug.LogWarning("You are trying to reset progress of achievement " + this.Name + ", It is protected");
            }
        }

        /// <summary>
        /// Validates single type of achievemenets.
        /// </summary>
        /// <returns><c>true</c>, if single was validated, <c>false</c> otherwise.</returns>
        private bool ValidateSingle()
        {
            switch (this.Condition)
            {
                case RuleCondition.Equal:
                    return this.current == this.Goal;
                case RuleCondition.GreaterOrEqual:
                    return this.current >= this.Goal;
                case RuleCondition.SmallerOrEqual:
                    return this.current <= this.Goal;
            }

            return false;
        }

        /// <summary>
        /// A copy keeps the original's rules and progress.
        /// </summary>
        public static Achievement Copy(Achievement original)
        {
            return new Achievement()
            {
                Name = original.Name,
                Collection = original.Collection,
                ProgressType = original.ProgressType,
                Condition = original.Condition,
                ConstraintValues = original.ConstraintValues,
                Goal = original.Goal,
                current = original.current,
                AllowReset = original.AllowReset,
                Completed = original.Completed,
            };
        }
    }
}
