/*
 * Drives a tile board one frame at a time: Update runs a fixed sequence of phases, each switched
 * on by a flag and timed by its own frame counter, most of which other methods set. These phases
 * are screen shake, delayed no-move checks, training steps, the reshuffle animation, the super
 * bomb, view-window scrolling, delayed fruit moves, the end-of-stage splash, time bonus, clear and
 * lose/victory sequences, the clock and hints, the staggered board fill and the birth queue. The
 * splash, time-bonus, clear, lose, victory and pause phases return early, so while any of them is
 * active the clock, the fill and the birth queue do not advance. The helper methods scan allCubes
 * or the _cubeData grid to find, count, detonate or pick cubes for these phases and for other
 * callers.
 */
using UnityEngine;
using System;

public partial class GameEngine : MonoBehaviour {
	
	#region Public properties
	
	/// <summary>
	/// Phases are tested top to bottom every frame. The order matters because the early-returning
	/// phases in the middle hide everything after them.
	/// </summary>
	private void Update() {
		// Shake: shakeFrameIndex is increased before it is tested, so a shake started at 0 moves
		// the panel on frames 1 to 12. Each of those frames uses a new random offset of up to
		// shakeAmt on x and y around _shakeOrigPosition. On the 13th frame the panel snaps back.
		if(_shaking) {
			shakeFrameIndex ++;		
			if(shakeFrameIndex > 12) {
				_gamePanel.transform.localPosition = _shakeOrigPosition;
				_shaking = false;
			} else {
				_gamePanel.transform.localPosition = new Vector3(_shakeOrigPosition.x + UnityEngine.Random.Range(-shakeAmt, shakeAmt),
					 								             _shakeOrigPosition.y + UnityEngine.Random.Range(-shakeAmt, shakeAmt),
						  									     _shakeOrigPosition.z);
			}
		}	
		// Cleared at this point in every frame, so a value set later lasts only until the next
		// Update.
		DestoryCubeCurrentFrameFlag = false;
		
		// Second no-move check, armed when the view window stops sliding. It fires 31 frames later
		// and reshuffles with GameReinit if no swap exists.
		if(_pendingCheckIfCanSwitch) {
			_pendingCheckFrameIndex ++;
			if(_pendingCheckFrameIndex > 30) {
				_pendingCheckIfCanSwitch = false;
				if(!CheckIfCanSwitch()) {
					GameReinit();	
				}
			} 
			
		}
		
		// Counts only frames in which no cube is moving, and a moving frame does not reset the
		// count. The seven still frames needed before the next training step therefore need not be
		// consecutive.
		if(_checkTraningPending) {
			if(HaveMovingCubes()) {
				
			} else {
				_checkTraningPendingFrameIndex ++;
				if(_checkTraningPendingFrameIndex > 6) {
					_checkTraningPending = false;
					MessageWindow.GetInstance().CheckNextTrainingStep();
				}
			}	
		}
		
		// Reshuffle animation. Frames 1 to 14 shrink cubes from 14/15 to 1/15 scale. Frame 15
		// reassigns types while cubes are smallest and leaves the scale at 1/15. Frames 16 to 29
		// grow them from 1/15 back to 14/15.
		if(_gameReinitFlaging) {
			_gameReinitFrameIndex ++;
			if(_gameReinitFrameIndex < 15) {
				SetAllCubesScale(1.0f - _gameReinitFrameIndex * 1.0f / 15);
			} else if(_gameReinitFrameIndex == 15) {
				ReinitCubesTypes();
			} else if(_gameReinitFrameIndex < 30) {
				SetAllCubesScale( (_gameReinitFrameIndex - 15) * 1.0f / 15);
			} if(_gameReinitFrameIndex >= 45) {
				SetAllCubesScale(1f);
				_gameReinitFlaging = false;
				// A no-move check is made only when CheckDisappearAll returns false.
				if(CheckDisappearAll()) {
				} else if(!CheckIfCanSwitch()) {
					Debug.Log("There is no swich you can do. Should restart this game!!! again");
					GameReinit();	
				}
				// Restarts the idle timer, so the four-second hint countdown begins after the
				// reshuffle.
				lastMatchTime = System.DateTime.Now;
			}
		}
		
		if(_superPowerFlag) {
			// Waits until the panel has no "SuperPower" child, then counts six such frames before
			// detonating.
			if(_gamePanel.transform.FindChild("SuperPower") == null) {
				_superPowerFrameIndex ++;
				if(_superPowerFrameIndex > 5) {
					Debug.Log("_superBombTargetCubeType = " + _superBombTargetCubeType);
					foreach(GameObject cube in allCubes) {
						GameCube target = cube.GetComponent(typeof(GameCube)) as GameCube;
						// Destroys cubes of the target type at or below the window's start row,
						// sparing super bombs. When _superBombTargetPowerType is 5, the else
						// branch destroys every other cube in allCubes too.
						if(target!=null && !target.IsPowerSuperBomb() 
							&& target.GetCubeType() == _superBombTargetCubeType 
							&& target.GetCOX() >= _currentWindowStartRow) {
							target.DestroyMe(0);
						} else if(_superBombTargetPowerType == 5) {
							target.DestroyMe(0);
						}
					}
					_superPowerFlag = false;
				}
			}
		}
		
		if(_viewWindowSlipping) {
			// The target y is negative row offset times tile height.
			float newY = - _currentWindowStartRow * tileHeight;
			float frameTravel = viewWindowSpeed * Time.deltaTime;
			// Speed ramps by 2 each frame: it decelerates within 150 units of the target down to
			// 100 and accelerates farther away up to 240. At 240 units per second and 60 frames
			// per second, one frame moves 4 units.
			if(Mathf.Abs(_gamePanel.transform.localPosition.y - newY) <= 150) {
				viewWindowSpeed -= 2f;
				if(viewWindowSpeed < 100f) {
					viewWindowSpeed = 100;	
				}
			} else {
				viewWindowSpeed += 2f;
				if(viewWindowSpeed > 240f) {
					viewWindowSpeed = 240f;	
				}
			}
			
			// Snaps to the target once the remaining distance is at most one frame's travel, so
			// the panel never overshoots.
			if(Mathf.Abs(_gamePanel.transform.localPosition.y - newY) <= frameTravel) {
				SetViewWindowByY(newY);	
				_viewWindowSlipping = false;
				// The first completed slide marks initialisation as finished and starts the hint
				// timer.
				if(gameInitFinished) {}
				else {
					gameInitFinished = true;
					lastMatchTime = System.DateTime.Now;
				}
				
				// row is set to nine past the window start before the calls below, which run with
				// that value.
				row = _currentWindowStartRow + 9;
				DestoryCubesAboveRow();
				CheckEmptyCubeAll();
				_orignalPosition = _gamePanel.transform.localPosition;
				GameTopBannerView.GetInstance().UpdateTargetObj();
				CheckDisappearAll();
				// An immediate no-move check runs here, and the delayed one at the top of Update
				// is also armed.
				if(!CheckIfCanSwitch()) {
					Debug.Log("There is no swich you can do. Should restart this game!!! windowslider");
					GameReinit();	
				}
				_pendingCheckIfCanSwitch = true;
				_pendingCheckFrameIndex = 0;
				lastMatchTime = System.DateTime.Now;
			} else if (_gamePanel.transform.localPosition.y < newY) {
				if(_gamePanel.transform.localPosition.y % tileHeight <= -70f) {
					if((_gamePanel.transform.localPosition.y + frameTravel) % tileHeight > -70f) {
						CheckPowerFruitFlyAgain((int)(_gamePanel.transform.localPosition.y / tileHeight));
					}
				}
				SetViewWindowByY(_gamePanel.transform.localPosition.y + frameTravel);
			} else {
				SetViewWindowByY(_gamePanel.transform.localPosition.y - frameTravel);
			}
		}
		
		// Every 30 frames of the counter: pigs are cleared at offset 15, and fruit movement is
		// checked at offset 0. If cubes are still being destroyed or moving, the counter resets to
		// 1, so the next try comes 29 frames later.
		if(_pendingCheckFruitsMoveFlag) {
			_pendingCheckFruitsFrameIndex ++; 
			if(_pendingCheckFruitsFrameIndex % 30 == 15) {
				if(HavePigs()) {
					DestoryAllPigs();	
				}
			}
			if(_pendingCheckFruitsFrameIndex % 30 == 0) {
				if(!DestroyingCubes && !HaveMovingCubes()) {
					CheckFruitsMoving();
					_pendingCheckFruitsMoveFlag = false;	
				} else {
					_pendingCheckFruitsFrameIndex = 1;	
				}
			}
		}
		
		if(_splashTime) {
			// Acts only on multiples of 100, and only when no cube moves and no power splash is
			// running.
			if(_splashTimeIndex % (100) == 0) {
				if(!HaveMovingCubes()) {
					if(!HavePowerSplashing()) {
						scoreFactor = 1;
						// Power fruits are detonated first. Leftover moves are converted into
						// bullets only in a round where none remained.
						if(!InvokeAllPowerFruits()) {
							int i = 0;
							// When no moves are left, victory is declared once nothing moves.
							if(StageManager.GetInstance().StageMoves <= 0) {
								if(!HaveMovingCubes()) {
									_splashTime = false;
									GameView.GetInstance().StageVictory();
								}
							} else if(StageManager.GetInstance().StageMoves <= 4) {
								ResetBackgroundBlockFlags();
								i = StageManager.GetInstance().StageMoves;
								while(i-- > 0) {
									int targetx, targety;
									GetARandomFruit(out targetx, out targety);
									GameObject powerTag = MonoBehaviour.Instantiate(splashTimeBulletPrefab) as GameObject;
									powerTag.transform.parent = _powerPanel.transform;
									powerTag.transform.localScale = new Vector3(1, 1, 1);
									// Bullets start at the top banner's world position, pulled
									// BULLET_Z_OFFSET closer on z, and each adds 2000 score.
									powerTag.transform.position = new Vector3(GameTopBannerView.GetInstance().transform.position.x,
										         					GameTopBannerView.GetInstance().transform.position.y,
								                                    GameTopBannerView.GetInstance().transform.position.z - BULLET_Z_OFFSET);
									powerTag.name = "powerTag";
									SplashTimeBulletScript script = powerTag.GetComponent(typeof(SplashTimeBulletScript)) as SplashTimeBulletScript;
									script.SetTarget(targetx, targety);
									MusicManager.GetInstance().PlaySE(8, 100, 3);
									GameView.GetInstance().AddScore(2000);
								}
								StageManager.GetInstance().StageMoves = 0;
								GameTopBannerView.GetInstance().UpdateMoves();
							} else {
								ResetBackgroundBlockFlags();
								// Random.Range with ints excludes the maximum, so 2, 3 or 4 moves
								// are spent. For example, 7 moves minus 3 leaves 4, and the next
								// round takes the branch above.
								i = UnityEngine.Random.Range(2, 5);
								StageManager.GetInstance().StageMoves -= i;
								GameTopBannerView.GetInstance().UpdateMoves();
								while(i-- > 0) {
									int targetx, targety;
									GetARandomFruit(out targetx, out targety);
									GameObject powerTag = MonoBehaviour.Instantiate(splashTimeBulletPrefab) as GameObject;
									powerTag.transform.parent = _powerPanel.transform;
									powerTag.transform.localScale = new Vector3(1, 1, 1);
									powerTag.transform.position = new Vector3(GameTopBannerView.GetInstance().transform.position.x,
										         					GameTopBannerView.GetInstance().transform.position.y,
								                                    GameTopBannerView.GetInstance().transform.position.z - BULLET_Z_OFFSET);
									SplashTimeBulletScript script = powerTag.GetComponent(typeof(SplashTimeBulletScript)) as SplashTimeBulletScript;
									script.SetTarget(targetx, targety);
									MusicManager.GetInstance().PlaySE(8, 100, 3);
									GameView.GetInstance().AddScore(2000);
								}
							}
						}
					}
				} 
			}
			_splashTimeIndex ++;		
			// Returns, so the clock, the board fill and the birth queue pause during splash time.
			return;
		} 
		
		if(_timeBonus) {
			_timeFrameIndex ++;
			// Every _timeBonusFrameGap frames, one second of remaining time is converted. The
			// clock is shown as if timeLimit minus the remaining seconds had been spent.
			if(_timeFrameIndex % _timeBonusFrameGap == 0) {
				if(_timeBonusValue > 0) {
					GameClock.GetInstance().UpdateTimeEx(timeLimit * 1000 - _timeBonusValue * 1000, timeLimit);
					// A coin is added whenever the remaining value is a multiple of
					// _timeBonusStep. For example, with 10 seconds and a step of 5, coins come at
					// 10 and 5. The sound plays only on frames that are also multiples of
					// COIN_SOUND_FRAME_GAP.
					if(_timeBonusValue % _timeBonusStep == 0) {
						if(_timeFrameIndex % COIN_SOUND_FRAME_GAP == 0) {
							MusicManager.GetInstance().PlaySE(18, 100, 2);
						}
						UserManager.GetInstance().AddCorns(1);
					}
					_timeBonusValue --;
				} else {
					_timeBonus = false;	
					GameView.GetInstance().NotifyGameClearFinish();
				}
			}
			return;
		}
		
		if(_gameClear) {
			// On even frames, the next cube in allCubes order falls, so cube i falls at frame 2i.
			if(_gameClearIndex % 2 == 0) {
				if(_gameClearIndex/2 < allCubes.Count) {
					GameObject cubeObj = (allCubes[_gameClearIndex/2] as GameObject);
					GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
					cube.FallClear();
				}
				
			}
			_gameClearIndex ++;
			// After GAME_CLEAR_FRAME_COUNTS frames, hands over to the time bonus with its counter
			// reset.
			if(_gameClearIndex > GAME_CLEAR_FRAME_COUNTS) {
				_gameClear = false;
				_timeBonus = true;
				_timeFrameIndex = 0;
			}
			return;
		}
		
		if(_pendingGameLose) {
			// Time mode simply waits 13 frames before reporting the loss.
			if(timeMode) {
				_pendingFrameCount++;
				if(_pendingFrameCount > 12) {
					_pendingGameLose = false;
					GameView.GetInstance().StageLose();	
				}
			} else {
				_pendingFrameCount++;
				// Otherwise, rows are swept every 12 frames: row 0 at frame 12, row 1 at frame 24,
				// and so on. Each cube present in the row gets SniffStageJump.
				if(_pendingFrameCount % 12 == 0) {
					int frameLine = _pendingFrameCount / 12 - 1;
					if(frameLine >= 0 && frameLine <= row - 1) {
						for(int j = 0; j < colum; j++) {
							if(_cubeData[frameLine, j] != null) {
								GameCube cube = _cubeData[frameLine, j].GetComponent(typeof(GameCube)) as GameCube;
								cube.SniffStageJump();
							}
						}
					}
				}
				// The loss is reported after 12 × (row + GAME_BACKGROUND_SPLASH_GAP) frames, so
				// the gap adds idle rows after the sweep.
				if(_pendingFrameCount > 12 * (row + GAME_BACKGROUND_SPLASH_GAP)) {
					_pendingGameLose = false;
					GameView.GetInstance().StageLose();	
				}
			}
			return;
		}

		if(_pendingGameVictory) {
			// The counter advances only when nothing moves.
			if(!HaveMovingCubes()) {
				_pendingFrameCount++;
			}
			// The modulo test runs every frame whether or not the counter advanced, so a count
			// already at a multiple of 12, such as 0, ends the wait at once.
			if(_pendingFrameCount % 12 == 0) {
				_pendingGameVictory = false;
				GameView.GetInstance().StageVictory();	
			}
			return;
		}
		
		if(_gamePause) {
			return;
		}

		if(_gamePlaying && !_gamePause && !_timeBonus && !_pendingGameVictory && !_gameClear && !_gamePendingV) {
			DateTime currentTime = System.DateTime.Now;
			// Elapsed time is wall-clock DateTime.Now since _gameStartTime, so it is not affected
			// by Unity's time scale.
			double spans = currentTime.Subtract(_gameStartTime).TotalMilliseconds;
			GameClock.GetInstance().UpdateTime(spans, timeLimit);
			if(spans > timeLimit * 1000) {
				Debug.Log("GameEngine ||||| time out");
				GamePause();
				MessageWindow.GetInstance().StageFailed();
			}
			spans = currentTime.Subtract(lastMatchTime).TotalMilliseconds;
			// After four seconds without a match, a hint is shown. If no hint can be shown and no
			// swap exists, the board is reshuffled. The timer restarts in every case.
			if(spans > 4000 && gameInitFinished) {
				if(!ShowHintEx()) {
					if(!CheckIfCanSwitch()) {
						GameReinit();	
					}
				}
				lastMatchTime = currentTime;
			}
		}
		
		if(InState(1)) {
			// The modulo by 1 is always zero, and the loop advances one cell per iteration. Each
			// frame therefore fills colum cells in row-major order, which is exactly one row
			// because the walk starts each row at column 0.
			if(_gameInitFrameIndex %1 == 0) {
				for(int i = 0; i < colum; i ++) {
					// Walls and blank-no-fruit cells, plain or mud, get no cube.
					if(!StageManager.GetInstance().BackgroundBlockWall(_gameInitIndexX, _gameInitIndexY)
       				&& !StageManager.GetInstance().BackgroundBlockBlankNoFruit(_gameInitIndexX, _gameInitIndexY)
					&& !StageManager.GetInstance().BackgroundBlankNoFruitMud(_gameInitIndexX, _gameInitIndexY)
						&& !StageManager.GetInstance().BackgroundBlankNoFruitMud1(_gameInitIndexX, _gameInitIndexY)
						&& !StageManager.GetInstance().BackgroundBlankNoFruitMud2(_gameInitIndexX, _gameInitIndexY)
						&& !StageManager.GetInstance().BackgroundBlankNoFruitMud3(_gameInitIndexX, _gameInitIndexY)) {
						// Type precedence runs as follows: the random type, then the diamond
						// override, then the fixed stage tables, then background features. Later
						// checks win, so an enemy background overrides a chain key.
						int type = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
						// A diamond is placed only on the topmost row at column _nextDiamondPos,
						// and it is counted only when the random roll was not already 100.
						if(StageManager.GetInstance().StageMode == StageManager.MODE_DIAMOND
							&& _gameInitIndexX == StageManager.GetInstance().GetToppestRow() 
							&& _gameInitIndexY == _nextDiamondPos
						   && type != 100) {
							Debug.Log("===== Generate a diamond!");
							type = 100;
							_currentDiamondNum ++;
						}
						
						if(UserManager.GetInstance().Stage == 1) {
							type = stage1[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 11) {
							type = stage11[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 21) {
							type = stage21[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 61) {
							type = stage61[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 71) {
							type = stage71[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 101) {
							type = stage101[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 151) {
							type = stage151[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 201) {
							type = stage201[_gameInitIndexX, _gameInitIndexY];
						}
						if(UserManager.GetInstance().Stage == 251) {
							type = stage251[_gameInitIndexX, _gameInitIndexY];
						}
						// Flower and bug markers are consumed: the cell's background becomes blank
						// or the matching mud level.
						if(StageManager.GetInstance().BackgroundFlower1(_gameInitIndexX, _gameInitIndexY)) {
							type = 46;
							StageManager.GetInstance().SetBackgroundBlank(_gameInitIndexX, _gameInitIndexY);
						}
						
						if(StageManager.GetInstance().BackgroundBlockEnemy3(_gameInitIndexX, _gameInitIndexY)) {
							type = 13;
						}
						if(StageManager.GetInstance().BackgroundChainKey(_gameInitIndexX, _gameInitIndexY)) {
							type = 62;
						}
						
						if(StageManager.GetInstance().BackgroundBlockEnemy2(_gameInitIndexX, _gameInitIndexY)) {
							type = 14;
						}
						if(StageManager.GetInstance().BackgroundBlockEnemy1(_gameInitIndexX, _gameInitIndexY)) {
							type = 15;
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBug(_gameInitIndexX, _gameInitIndexY)) {
							type = 26;
							StageManager.GetInstance().SetBackgroundBlank(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud(_gameInitIndexX, _gameInitIndexY)) {
							type = 26;
							StageManager.GetInstance().SetBackgroundMud(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud1(_gameInitIndexX, _gameInitIndexY)) {
							type = 26;
							StageManager.GetInstance().SetBackgroundMud1(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud2(_gameInitIndexX, _gameInitIndexY)) {
							type = 26;
							StageManager.GetInstance().SetBackgroundMud2(_gameInitIndexX, _gameInitIndexY);
						}
						if(StageManager.GetInstance().BackgroundBlankFruitBugMud3(_gameInitIndexX, _gameInitIndexY)) {
							type = 26;
							StageManager.GetInstance().SetBackgroundMud3(_gameInitIndexX, _gameInitIndexY);
						}
						
						// In egg stages, type 4 becomes 31.
						if(StageManager.GetInstance().StageMode == StageManager.MODE_EGG
						  || StageManager.GetInstance().IsGatherEgg()) {
							if(type == 4) {
								type = 31;
							}
						}
						
						GameObject cubeObj = MonoBehaviour.Instantiate(cubePrefab) as GameObject;
						cubeObj.transform.parent = _gamePanel.transform;
						cubeObj.transform.localScale = new Vector3(1, 1, 1);
						cubeObj.transform.localPosition = GetCubePosition(_gameInitIndexX, _gameInitIndexY);
						GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
						// Both trap kinds share two slots. The first trapped cube gets rescue
						// credit 1, and any later one is stored in the second slot, so a third
						// would replace the second.
						if(StageManager.GetInstance().BackgroundBlockBlankTrappedFruit(_gameInitIndexX, _gameInitIndexY)) {
							if(_trappedFruit1 == null) {
								_trappedFruit1 = cubeObj;
								_trappedFruit1Type = type;
								cube.TrappedType = GameCube.TRAPPED_TYPE_1;
								cube.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(1);
							} else {
								_trappedFruit2 = cubeObj;
								_trappedFruit2Type = type;
								cube.TrappedType = GameCube.TRAPPED_TYPE_1;
								cube.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(2);
							}
							cube.TrappedCredit = 0;
							cube.Trapped = true;
							
						} else if (StageManager.GetInstance().BackgroundBlockTrappedInMudFruit(_gameInitIndexX, _gameInitIndexY)) {
							if(_trappedFruit1 == null) {
								_trappedFruit1 = cubeObj;
								_trappedFruit1Type = type;
								cube.TrappedType = GameCube.TRAPPED_TYPE_IN_MUD;
								cube.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(1);
							} else {
								_trappedFruit2 = cubeObj;
								_trappedFruit2Type = type;
								cube.TrappedType = GameCube.TRAPPED_TYPE_IN_MUD;
								cube.TargetTrappedCredit = StageManager.GetInstance().GetRescueCredit(2);
							}
							cube.TrappedCredit = 0;
							cube.Trapped = true;	
						}
						
						cube.SetGameCoordinate(_gameInitIndexX, _gameInitIndexY);
						cube.StartMove(1.0f);
						cube.SetCubeType(type, false);
						
						// Only the first matching decoration applies. In gather-egg stages,
						// chained cubes are re-rolled until they are not type 31.
						if(StageManager.GetInstance().BackgroundBlockChain(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableChain1();
							if(StageManager.GetInstance().IsGatherEgg() && type==31) {
								while(type == 31) {
									type = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								cube.SetCubeType(type, false);
							}
						} else if(StageManager.GetInstance().BackgroundBlockDChain(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableChain2(false);	
							if(StageManager.GetInstance().IsGatherEgg() && type==31) {
								while(type == 31) {
									type = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								cube.SetCubeType(type, false);
							}
						} else if(StageManager.GetInstance().BackgroundBlockTChain(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableChain3();
							if(StageManager.GetInstance().IsGatherEgg() && type==31) {
								while(type == 31) {
									type = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								cube.SetCubeType(type, false);
							}
						} else if(StageManager.GetInstance().BackgroundChainLock(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableChainLock();
							if(StageManager.GetInstance().IsGatherEgg() && type==31) {
								while(type == 31) {
									type = GenerateRandomType(_gameInitIndexX, _gameInitIndexY);
								}
								cube.SetCubeType(type, false);
							}
						} else if(StageManager.GetInstance().BackgroundSpreadIce(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableSpreadIce(0);	
						} else if(StageManager.GetInstance().BackgroundCaseJewelRed(_gameInitIndexX, _gameInitIndexY)) {
							// Jewel cases pass their own type code with the stage's case target.
							cube.EnableCase(55, StageManager.GetInstance().GetCaseTarget());	
						} else if(StageManager.GetInstance().BackgroundCaseJewelWhite(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableCase(57, StageManager.GetInstance().GetCaseTarget());	
						} else if(StageManager.GetInstance().BackgroundCaseJewelBlue(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableCase(56, StageManager.GetInstance().GetCaseTarget());	
						} else if(StageManager.GetInstance().BackgroundCaseJewelPurple(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableCase(59, StageManager.GetInstance().GetCaseTarget());	
						} else if(StageManager.GetInstance().BackgroundCaseJewelGreen(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableCase(58, StageManager.GetInstance().GetCaseTarget());	
						}
						else if(StageManager.GetInstance().BackgroundBlackHole1(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(1);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole2(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(2);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole3(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(3);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole4(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(4);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole5(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(5);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole6(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(6);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole7(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(7);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole8(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(8);	
						} 
						else if(StageManager.GetInstance().BackgroundBlackHole9(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableBlackHole(9);	
						} else if(StageManager.GetInstance().BackgroundWhiteMine1(_gameInitIndexX, _gameInitIndexY)) {
							cube.EnableWhiteMine1();	
						}

						// The cube is registered in allCubes and announced with its final type and
						// cell.
						allCubes.Add(cubeObj);
						NotifyCubeBirth(cubeObj, type, _gameInitIndexX, _gameInitIndexY);
					} else if(StageManager.GetInstance().BackgroundBlockBlankNoFruit(_gameInitIndexX, _gameInitIndexY)
						|| StageManager.GetInstance().BackgroundBlankNoFruitMud(_gameInitIndexX, _gameInitIndexY)
						|| StageManager.GetInstance().BackgroundBlankNoFruitMud1(_gameInitIndexX, _gameInitIndexY)
						|| StageManager.GetInstance().BackgroundBlankNoFruitMud2(_gameInitIndexX, _gameInitIndexY)
						|| StageManager.GetInstance().BackgroundBlankNoFruitMud3(_gameInitIndexX, _gameInitIndexY)) {
						// Blank-no-fruit cells are marked 0 in _data. Walls leave _data unchanged.
						_data[_gameInitIndexX, _gameInitIndexY] = 0;
					}
					
					// Advances row-major. Passing the last row switches to state 2, shows the
					// banner and runs GamePostInit.
					_gameInitIndexY ++;
					if(_gameInitIndexY >= colum) {
						_gameInitIndexY = 0;
						_gameInitIndexX ++;
					} 
					
					if(_gameInitIndexX >= row) {
						ToState(2);	
						GameTopBannerView.GetInstance().ShowWindow();
						GamePostInit();
					}
				}
			}
			_gameInitFrameIndex ++;
		}
		
		// Dequeues one entry per frame, because modulo 1 is always zero, and passes it as an int
		// to birthOneCubeDo.
		if(birthQueue != null && birthQueue.Count > 0) {
			Debug.Log("birthQueueIndex=" + birthQueueIndex);
			birthQueueIndex ++;
			if(birthQueueIndex % 1 == 0)	 {
				birthOneCubeDo((int)birthQueue.Dequeue());
			}
		}
	}
	
	public bool DestoryCubeCurrentFrameFlag {
		get {
			return destroyCubeCurrentFrameFlag;
		}
		set {
			destroyCubeCurrentFrameFlag = value;
		}
	}
	
	/// <summary>
	/// Scans all cubes without stopping early. Returns true if any is a power cube.
	/// </summary>
	private bool HavePowerFruits() {
		bool haveIt = false;
		GameCube cube;
		foreach(GameObject cbj in allCubes) {
			cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPowerCube()) {
				haveIt = true;
			}
		}
		return haveIt;
	}
	
	/// <summary>
	/// Destroys every power cube at once. A true result makes the splash phase wait another round
	/// before spending moves.
	/// </summary>
	private bool InvokeAllPowerFruits() {
		bool haveIt = false;
		GameCube cube;
		foreach(GameObject cbj in allCubes) {
			cube = cbj.GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPowerCube()) {
				haveIt = true;
				cube.DestroyMe(0);
			}
		}
		return haveIt;
	}

	/// <summary>
	/// True only during splash time while a power splash is active.
	/// </summary>
	public bool SplashingCubes {
		get {
			if(!_splashTime) {
				return false;
			}
			if(HavePowerSplashing()) {
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Unity names an instantiated prefab copy with a "(Clone)" suffix. The lookup checks direct
	/// children of the panel only.
	/// </summary>
	public bool TrapBulletFlying {
		get {
			if(_gamePanel.transform.FindChild("cubeTrappedBullet(Clone)")!=null) {
				return true;
			}
			return false;
		}
	}
	
	public bool Splashing {
		get {
			return _splashTime;
		}
	}
	
	public void CheckPowerFruitFlyAgain(int row) {
		// The parameter shadows the row field. It is turned into a grid row by 9 minus the value,
		// so -2 from the slide phase maps to row 11. Every power cube on that row flies to a
		// random fruit.
		row = 9 - row;
		for(int j = 0; j < colum; j++) {
			if(_cubeData[row, j] != null) {
				GameCube cube = _cubeData[row, j].GetComponent(typeof(GameCube)) as GameCube;
				if(cube.IsPowerCube()) {
					cube.FruitPowerFlyToRandomFruit();
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the splash sound, then fires row and column powers at the same cell.
	/// </summary>
	public void NotifySplashAt(int xCo, int yCo) {
		MusicManager.GetInstance().PlaySE(11, 100, 2);
		InvokeRowPowerAt(xCo, yCo);
		InvokeColumPowerAt(xCo, yCo);	
	}
	
	public GameObject GetARandomFruitForPig(out int xCo, out int yCo) {
		bool found = false;
		int retry = 0;
		yCo = xCo = 0;
		while(retry < 1000) {
			retry ++;
			// Integer Random.Range excludes the maximum, so picks fall in the nine visible rows
			// from the window start and in columns 0 to colum-1. Up to 1000 tries skip empty,
			// special, chained, iced, egg, key and trapped cubes.
			xCo = UnityEngine.Random.Range(_currentWindowStartRow, _currentWindowStartRow + 9);
			yCo = UnityEngine.Random.Range(0, colum);
			if(_cubeData[xCo, yCo] == null) {
				continue;
			}
			GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
			if(cube.IsPowerCube()) {
				continue;
			}
			if(cube.IsDiamondCube()) {
				continue;
			}
			if(cube.IsEnemyCube()) {
				continue;
			}
			if(cube.IsBugCube()) {
				continue;
			}
			if(cube.IsPigCube()) {
				continue;
			}
			if(cube.IsFlowerCube()) {
				continue;
			}
			if(cube.IsChained()) {
				continue;
			}
			if(cube.IsSpreadIce()) {
				continue;
			}
			if(cube.IsEggCube()) {
				continue;
			}
			if(cube.IsKey()) {
				continue;
			}
			// Type 6 is skipped when the stage has mines and fewer than six cube types.
			if(StageData.GetInstance().GetStageMineNum() > 0
			   && StageData.GetInstance().GetCubeTypeCount() < 6
			   && cube.GetCubeType() == 6) {
				continue;
			}
			if(cube.Trapped) {
				continue;
			}
			found = true;
			break;
		}
		
		if(!found) {
			//Last Strategy is going to scan all cubes
			foreach(GameObject cubeObj in allCubes) {
				GameCube cube = cubeObj.GetComponent(typeof(GameCube)) as GameCube;
				if(cube.IsPowerCube()) {
					continue;
				}
				if(cube.IsDiamondCube()) {
					continue;
				}
				if(cube.IsEnemyCube()) {
					continue;
				}
				if(cube.IsBugCube()) {
					continue;
				}
				if(cube.IsPigCube()) {
					continue;
				}
				if(cube.IsFlowerCube()) {
					continue;
				}
				if(cube.IsKey()) {
					continue;
				}
				if(cube.IsChained()) {
					continue;
				}
				if(cube.IsSpreadIce()) {
					continue;
				}
				if(cube.Trapped) {
					continue;
				}
				xCo = cube.GetCOX();
				yCo = cube.GetCOY();
				return cubeObj;
			}
		} else {
			return _cubeData[xCo, yCo];	
		}
		return null;
	}
	
	#endregion

} /**** end of file ****/
