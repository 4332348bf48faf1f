/*
 * Holds trivia question data as value types: one question with its answers, timer and subgroup; a
 * group of questions sharing a difficulty group and spectrum; and a spectrum's list of such
 * groups. Rows come in through dtTV_SpectrumQuestions.AddQuestion, which finds or creates the
 * group for a difficulty group and appends a question to it. A group can be cloned and then
 * narrowed in place with ChooseRandomlySubGroup and ChooseRandomly. All three are structs, so
 * assignment copies their fields, but a copied group still shares its Questions list with the
 * original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.utils;

using Scripts.com.game.trivia_engine.data;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.trivia_engine.configuration
{
	[Serializable]
	public struct dtTV_Question
	{
		/// <summary>
		/// Default value with null strings and arrays and zero numbers. Create copies it before
		/// filling the copy, so this shared instance stays unchanged.
		/// </summary>
		private static dtTV_Question M_Empty = new dtTV_Question();

		// VARIABLES PRIVADAS --------------------------------------------------
		private string mQuestion;
		/// <summary>
		/// Answer texts in display order; CorrectIndex is a position in this array.
		/// </summary>
		private string[] mAnswers;
		private float mTimeToAnswer;
		private int mCorrectIndex;
		private int mSubGroup;
		
		private EnumTV_QuestionType mType;
		// ----------------------------------------------------------------------
		
		// VARIABLES PUBLICAS --------------------------------------------------
		public static dtTV_Question Empty
		{
			get
			{
				return M_Empty;
			}
		}
		
		public string Question
		{
			get 
			{
				return mQuestion;
			}
		}
		
		public string[] Answers
		{
			get 
			{
				return mAnswers;
			}
		}
		
		public float TimeToAnswer
		{
			get 
			{
				return mTimeToAnswer;
			}
		}
		
		public int AnswerCount
		{
			get 
			{
				// Throws while Answers is null, as in Empty or a default-constructed question.
				return Answers.Length;
			}
		}
		
		public int CorrectIndex
		{
			get 
			{
				return mCorrectIndex;
			}
		}
		
		public int SubGroup
		{
			get
			{
				return mSubGroup;
			}
		}
		
		public EnumTV_QuestionType Type
		{
			get 
			{
				return mType;
			}
		}
		// ----------------------------------------------------------------------
		
		 //METODOS PRIVADOS -----------------------------------------------------
		private void InternalCreate ( string question , string[] answers , int correctIndex , float timeToAnswer , int sub_group , EnumTV_QuestionType type )
		{
			mType = type;
			mQuestion = question;
			mAnswers = answers;
			mSubGroup = sub_group;
			mTimeToAnswer = timeToAnswer;
			mCorrectIndex = correctIndex;
		}
		// ----------------------------------------------------------------------
		
		//METODOS PUBLICOS -----------------------------------------------------
		public static dtTV_Question Create ( string question , string[] answers , int correctIndex , float timeToAnswer , int sub_group , EnumTV_QuestionType type )
		{
			// Because the struct is copied here, InternalCreate writes into q and not into
			// M_Empty.
			dtTV_Question q = Empty;
			
			q.InternalCreate(question , answers , correctIndex , timeToAnswer , sub_group  , type );
			
			return q;
		}
		// ----------------------------------------------------------------------
	}
	
	[Serializable]
	public struct dtTV_QuestionGroup 
	{
		private static dtTV_QuestionGroup M_Empty = new dtTV_QuestionGroup();
				
		
		// VARIABLES PRIVADAS --------------------------------------------------
		private EnumTV_Spectrum mSpectrum;
		
		/// <summary>
		/// Key that dtTV_SpectrumQuestions uses to find or create the group a new question goes
		/// into.
		/// </summary>
		private int mDifficultyGroup;
		// ----------------------------------------------------------------------
		
		// VARIABLES PUBLICAS --------------------------------------------------
		public List<dtTV_Question> Questions;
		
		public static dtTV_QuestionGroup Empty
		{
			get
			{
				return M_Empty;
			}
		}
		
		public EnumTV_Spectrum Spectrum
		{
			get 
			{
				return mSpectrum;
			}
		}
		
		public int DifficultyGroup
		{
			get 
			{
				return mDifficultyGroup;
			}
		}
		
		public int Count
		{
			get 
			{
				// Throws while Questions is null, which holds until InternalCreate runs; Empty has
				// no list.
				return Questions.Count;
			}
		}
		// ----------------------------------------------------------------------
		
		// METODOS PRIVADOS -----------------------------------------------------
		private void InternalCreate ( int difficultyGroup , EnumTV_Spectrum spectrum )
		{
			mDifficultyGroup = difficultyGroup;
			mSpectrum = spectrum;
			// Each created group gets its own new list, and only copies of this struct share it.
			Questions = new List<dtTV_Question>();
		}
		// ----------------------------------------------------------------------
		
		// METODOS PUBLICOS -----------------------------------------------------
		public void AddQuestion ( string question , string[] answers , int correctIndex , float timeToAnswer , int sub_group , EnumTV_QuestionType type )
		{
			dtTV_Question q = dtTV_Question.Create(question , answers , correctIndex , timeToAnswer , sub_group , type);
			
			Questions.Add(q);
		}
		
		public void ChooseRandomlySubGroup()
		{
			// The dictionary works as a set: repeated subgroup numbers collapse to one key, so
			// questions in subgroups 1, 1, 2 give keys {1, 2}.
			Dictionary<int , bool> group_keys = new Dictionary<int, bool>();
			for ( int i = 0 ; i < Questions.Count ; i ++ )
			{
				group_keys[Questions[i].SubGroup] = true;
			}
		
			int [] subgroups = group_keys.Keys.ToArray();
			int [] percents = new int[subgroups.Length];
			
			for ( int i = 0 ; i < subgroups.Length ; i ++ )
			{
				percents[i] = 10;//Es immportante que tengan el mismo peso de probabilidad , por ello es 10 para todos
			}
			
			int chosen_subgroup = NCommon.getValueFromComplexProbabilityChart<int>(subgroups , percents);
		
			// Keeps only questions of the chosen subgroup. With subgroups 1, 1, 2 and 2 chosen,
			// one question remains.
			for ( int i = 0 ; i < Questions.Count ; i ++ )
			{
				if ( Questions[i].SubGroup != chosen_subgroup ) 
				{
					Questions.RemoveAt(i);
					i--;//IL: Es necesario para ajustar el valor de i a su valor antes de remover Question[i]
				}
			}
		}
		
		public void ChooseRandomly ( int limit_quantity )
		{
			// Example: 10 questions and a limit of 4 give difference 6, so after the shuffle six
			// random entries are removed and four remain. With a limit of 10 or more, only the
			// shuffle happens.
			int real_count = Questions.Count;
			int difference = real_count - limit_quantity;
			NCommon.Shuffle(Questions);
			//IL: Es necesario desordenar la lista del grupo de preguntas primero 
			//				por si es una pregunta repetida pues es la última hasta ahora disponible
			//				que la avance para la siguiente solicitud
			if ( real_count > limit_quantity )
			{
				for ( int i = 0 ; i < difference ; i ++ )
				{
					// NMath.Random excludes its upper bound, so Count keeps the index inside the list.
					Questions.RemoveAt(NMath.Random(0 , Questions.Count));
				}
			}			
		}
		
		public dtTV_QuestionGroup Clone()
		{
			// Create gives the clone its own new list, so trimming the clone leaves this group's
			// list intact. The question structs are copied, but each copy still points to the same
			// Answers array.
			dtTV_QuestionGroup dtq = Create(mDifficultyGroup , mSpectrum);
			
			for ( int i = 0 ; i < Questions.Count ; i ++ )
			{
				dtq.Questions.Add(Questions[i]);	
			}
			
			return dtq;
		}
		// ----------------------------------------------------------------------
		
		public static dtTV_QuestionGroup Create ( int difficultyGroup , EnumTV_Spectrum spectrum )
		{
			// Copying M_Empty into dtq keeps the static default untouched when InternalCreate
			// fills the copy.
			dtTV_QuestionGroup dtq = M_Empty;
			
			dtq.InternalCreate( difficultyGroup , spectrum );
			
			return dtq;
		}
		
		public static dtTV_QuestionGroup CreateForOfflineMode ( EnumTV_Spectrum spectrum , string fromSheetName , int difficultyGroup )
		{
			// Builds a fixed group of seven three-answer questions, all with difficulty group 1,
			// the Offline spectrum, time 6 and subgroup 1. ChooseRandomlySubGroup on this group
			// therefore keeps all seven.
			dtTV_QuestionGroup dtq = Empty;
			dtq.InternalCreate( 1 , EnumTV_Spectrum.Offline );
			
			// Correct index 2 marks the third answer in the array.
			dtq.AddQuestion("¿Cómo se llama el producto que controla y previene el enrojecimiento, calma, humecta e hidrata en una rosácea:"			, 
                                new string[]{
                                    "Sensibio H2O", 
                                    "Sensibio forte", 
                                    "Sensibio AR"
                                }, 2, 6, 1, EnumTV_QuestionType.Normal);
			dtq.AddQuestion("Uno de los beneficios de Sensibio AR que marca la diferencia con otros tratamientos para pieles "
                +"enrojecidas es que:" +
                "" , 
                new string[]{
                    "Se el único que controla el factor responsable del enrojecimiento (VEGF)", 
                    "Sólo humecta", 
                    "Sólo hidrata"      
                },0,6,1, EnumTV_QuestionType.Normal);

            dtq.AddQuestion("Sensibio AR es el único producto que cuenta con una patente que disminuye y previene biológicamente los enrojecimientos, indique ¿cuál es?", 
                new string[]{
                    "Rosactiv®", 
                    "Fluidactiv®", 
                    "SBakuchiol®"
                },0,6,1, EnumTV_QuestionType.Normal);
          
			dtq.AddQuestion("Sensibio AR hidrata y fortalece la función  barrera gracias a la presencia de:", 
                new string[]{
                    "Glicerina", 
                    "Niacinamida", 
                    "Alantoína"       
                },0,6,1, EnumTV_QuestionType.Normal); 
            
            dtq.AddQuestion("Sensibio AR calma la piel gracias a la acción sinérgica de tres componentes biológicos:", 
                new string[]{
                    "Alantoina, enoxolona y extracto de algas doradas.", 
                    "Glicerina, ceramidas y vaselina", 
                    "Extracto de té verde, soya y gingko biloba"      
                },0,6,1, EnumTV_QuestionType.Normal); 

            dtq.AddQuestion("Mencione la aplicación de Sensibio AR:" +
                "" , 
                new string[]{
                    "Sólo 1 vez al día", 
                    "1 a 2 veces a la semana", 
                    "1 a 2 veces al día."      
                },0,6,1, EnumTV_QuestionType.Normal); 
            
            // Here the second answer, index 1, is the correct one.
            dtq.AddQuestion("Sensibio AR se aplica después de limpiar el rostro con:" +
                "" , 
                new string[]{
                    "Atoderm Intensive gel mouusant", 
                    "Sensibio H2O", 
                    "Sebium H2O"      
                },1,6,1, EnumTV_QuestionType.Normal);

			return dtq;
		}
	}
	
	[Serializable]
	public struct dtTV_SpectrumQuestions
	{
		/// <summary>
		/// Default with a null QuestionGroups list. A list must be assigned before AddQuestion,
		/// which searches it and appends to it.
		/// </summary>
		private static dtTV_SpectrumQuestions M_Empty = new dtTV_SpectrumQuestions();
		
		// VARIABLES PUBLICAS --------------------------------------------------
		public EnumTV_Spectrum Spectrum;
		public List<dtTV_QuestionGroup> QuestionGroups;
		
		public static dtTV_SpectrumQuestions Empty
		{
			get
			{
				return M_Empty;
			}
		}
		
		public void AddQuestion ( int difficultyGroup , string question_data , string answer_1_data , string answer_2_data , string answer_3_data , string answer_4_data , int correct_index , float time_to_answers , int sub_group )
		{
			// A fourth answer is used only when its text is non-empty. An empty answer_4_data
			// gives a three-answer array and leaves that text out.
			int answer_count = answer_4_data.Length > 0 ? 4 : 3;
			string[] answers = new string[answer_count];
			
			answers[0] = answer_1_data;
			answers[1] = answer_2_data;
			answers[2] = answer_3_data;
			
			if ( answer_4_data.Length > 0 )
			{
				answers[3] = answer_4_data;
			}
			
			int existing_index = -1;
			// existing_index always comes back as a valid position: either the slot of the
			// matching group or the slot of the group just appended.
			dtTV_QuestionGroup group = CreateOrGetQuestionGroup(difficultyGroup , out existing_index);			
			group.AddQuestion(question_data , answers ,  correct_index , time_to_answers , sub_group , EnumTV_QuestionType.Normal);
			// group is a copy of the stored struct, and storing it back makes the slot match it.
			// The Questions list itself is shared by both copies.
			QuestionGroups[ existing_index ] = group;
		}
		// ----------------------------------------------------------------------
		
		private dtTV_QuestionGroup CreateOrGetQuestionGroup ( int difficultyGroup , out int index )
		{
			index = -1;
			dtTV_QuestionGroup group = dtTV_QuestionGroup.Empty;
			
			bool exist = false;
			// Linear search in which the first group with the same difficulty group wins.
			// Difficulty groups stay unique as long as only this method adds groups.
			for ( int i = 0 ; i < QuestionGroups.Count ; i ++ )
			{
				if ( QuestionGroups[i].DifficultyGroup == difficultyGroup )
				{
					group = QuestionGroups[i];
					exist = true;
					index = i;
					break;
				}
			}
			
			if ( !exist ) 
			{
				// A new group takes this struct's Spectrum and is appended, so its index is the
				// last position.
				group = dtTV_QuestionGroup.Create(difficultyGroup , Spectrum);
				QuestionGroups.Add(group);
				index = QuestionGroups.Count - 1;
				
			}
			return group;
		}
	}
}
